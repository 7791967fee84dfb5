using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// One page of a wizard (CWizardControl): where Next and Back lead, whether they are allowed,
    /// the logo shown beside it, and events when the wizard enters or leaves it.
    /// </summary>
    public class CWizardBasePage : UserControl
    {
        public CWizardBasePage  nextPage        { get; set; }
        public CWizardBasePage  prevPage        { get; set; }
        public bool             allowMoveNext   { get; set; } = true;
        public bool             allowMovePrev   { get; set; } = true;
        public ImageSource      logoImageSource { get; set; }

        public event EventHandler enterPageEvent;
        public event EventHandler leavePageEvent;

        internal void raiseEnterPage()
        {
            if (enterPageEvent != null)
                enterPageEvent(this, EventArgs.Empty);
        }

        internal void raiseLeavePage()
        {
            if (leavePageEvent != null)
                leavePageEvent(this, EventArgs.Empty);
        }
    }
}
