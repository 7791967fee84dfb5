using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// Last page of a wizard: tells that the work is done, or shows the error text set before
    /// the wizard moves here. Back is off; Next (finish) closes the wizard.
    /// </summary>
    public class CFinishPage : CWizardPage
    {
        private CWPFLanguageResourceManager m_rm;
        private TextBlock m_ctrlTextBlock = new TextBlock() { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
        private string m_strError = null;

        public CFinishPage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            m_rm = a_rm;
            titleText = a_database.moduleName;
            allowMovePrev = false;
            innerContent = m_ctrlTextBlock;
            enterPageEvent += (s, e) => m_ctrlTextBlock.Text = m_strError ?? successText;
        }

        /// <summary>The caller's text strFinishSuccess, else the common one.</summary>
        private string successText
        {
            get
            {
                string strText = m_rm.getString(@"strFinishSuccess");
                return strText != @"strFinishSuccess" ? strText : CWPFCommonLanguages.rm.getString(@"strFinishSuccess");
            }
        }

        public void setErrorText(string a_strError)
        {
            m_strError = a_strError;
        }
    }
}
