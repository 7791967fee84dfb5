using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// A wizard page with a title and a description above its content; innerContent is the
    /// control the page shows (a page written in XAML sets Content, which is the same).
    /// </summary>
    public class CWizardPage : CWizardBasePage
    {
        public string titleText { get; set; }
        public string titleDesc { get; set; }

        public object innerContent
        {
            get { return Content; }
            set { Content = value; }
        }
    }
}
