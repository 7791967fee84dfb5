/*
 * Chooses the data template for a layout-table row from the runtime type of the entry's Value. The
 * types are tested in a fixed order, and anything unmatched, including a null Value, gets
 * defaultDataTemplate. An unset template property makes the method return null.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    public class CLayoutTableValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cast assumes every item is a CLayoutTableEntry, so any other item throws
            // InvalidCastException. A null item throws NullReferenceException when Value is read.
            CLayoutTableEntry msdi = (CLayoutTableEntry)item;

            // Because "is" also matches subclasses, a value deriving from a type tested earlier
            // gets that earlier template, so reordering these checks can change which template a
            // row uses.
            if (msdi.Value is CLayoutTableEntryBoolValue)
            {
                return this.boolDataTemplate;
            }
            else if (msdi.Value is CLayoutTableEntryLStringValue)
            {
                return this.lstringDataTemplate;
            }
            else if (msdi.Value is CLayoutTableEntryPageLinkValue)
            {
                return this.pageLinkDataTemplate;
            }
            else if (msdi.Value is CLayoutTableEntryChoiceValue)
            {
                return this.choiceLinkDataTemplate;
            }
            else if (msdi.Value is CLayoutTableEntryPanelValue)
            {
                return this.panelLinkDataTemplate;
            }
            else if (msdi.Value is CLayoutTableEntryDummyValue)
            {
                return this.dummyDataTemplate;
            }
            else if (msdi.Value is CLayoutTableEntryNextModeValue)
            {
                return this.nextModeTemplate;
            }
            else
            {
                return this.defaultDataTemplate;
            }
        }

        public DataTemplate defaultDataTemplate { get; set; }
        public DataTemplate boolDataTemplate { get; set; }
        public DataTemplate lstringDataTemplate { get; set; }
        public DataTemplate pageLinkDataTemplate { get; set; }
        public DataTemplate choiceLinkDataTemplate { get; set; }
        public DataTemplate panelLinkDataTemplate { get; set; }
        public DataTemplate dummyDataTemplate { get; set; }
        public DataTemplate nextModeTemplate { get; set; }
    }
}
