/*
 * Chooses a data template for a layout table entry from the runtime type of its Value, returning
 * whichever template property was assigned for that type. The type checks run in a fixed order and
 * the first match wins; any other value type falls through to the default template.
 */
namespace IXRIRIO.TWizard.Editor
{
    using System.Windows;
    using System.Windows.Controls;

    using IXRIRIO.BaseLayoutEngine.DataModel;
    using IXRIRIO.TWizard.DataModel;

    public class CLayoutTableValueTemplateSelector : DataTemplateSelector
    {
        #region public

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Direct cast: the item must be a CLayoutTableEntry, and any other type throws
            // InvalidCastException.
            CLayoutTableEntry t_layoutTableEntry = (CLayoutTableEntry)item;

            if (t_layoutTableEntry.Value is CLayoutTableEntryBoolValue)             { return this.boolDataTemplate; }
            if (t_layoutTableEntry.Value is CLayoutTableEntryLStringValue)  { return this.lstringDataTemplate; }
            if (t_layoutTableEntry.Value is CLayoutTableEntryPageLinkValue) { return this.pageLinkDataTemplate; }
            if (t_layoutTableEntry.Value is CLayoutTableEntryChoiceValue) { return this.choiceLinkDataTemplate; }
            if (t_layoutTableEntry.Value is CLayoutTableEntryPanelValue) { return this.panelLinkDataTemplate; }
            if (t_layoutTableEntry.Value is CLayoutTableEntryDummyValue) { return this.dummyDataTemplate; }
            if (t_layoutTableEntry.Value is CLayoutTableEntryNextModeValue) { return this.nextModeTemplate; }

            // Also reached when Value is null, because every "is" test is false for null.
            return this.defaultDataTemplate;
        }
        #endregion

        #region properties

        /// <summary>
        /// These templates stay null until assigned, for example from XAML; the selector returns
        /// whatever was assigned, null included.
        /// </summary>
        public DataTemplate defaultDataTemplate { get; set; }
        public DataTemplate boolDataTemplate { get; set; }
        public DataTemplate lstringDataTemplate { get; set; }
        public DataTemplate pageLinkDataTemplate { get; set; }
        public DataTemplate choiceLinkDataTemplate { get; set; }
        public DataTemplate panelLinkDataTemplate { get; set; }
        public DataTemplate dummyDataTemplate { get; set; }
        public DataTemplate nextModeTemplate { get; set; }
        #endregion
    }
}
