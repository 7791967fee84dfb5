/*
 * Supplies a separator in the device menu for a wizard add-on, placed by an order derived from its
 * manager.
 */
namespace IXRIRIO.TWizard
{
    using System;
    using IXRIRIO.TV4Interfaces;
    using System.Windows.Controls;
    using System.Windows;

    public class CTWizardAddOnMenuSeparator : IAddOnMenuItem
    {

        /// <summary>
        /// A GUID in N format gives each separator its own control name.
        /// </summary>
        Separator m_ctrlSeparator = new Separator() { Name = "m_ctrl" + Guid.NewGuid().ToString("N") };

        internal void init(CTWizardManager a_manager)
        {
            // Example: a manager order of 3 gives 3*2+1000 = 1006.
            this.order = a_manager.order * 2 + 1000;
        }

        public string parentMenuItemName
        {
            get { return "m_ctrlDeviceMenuItem"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order { get; internal set; }

        public FrameworkElement menuItem
        {
            get { return m_ctrlSeparator; }
        }
    }
}
