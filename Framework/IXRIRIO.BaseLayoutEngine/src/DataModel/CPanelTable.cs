using System;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A table of entries that a panel entry shows (columns "ID", "ElementType", "ElementValue"),
    /// named by the panel entry's value. It holds the kinds of CLayoutEntryType unless a derived
    /// table says otherwise.
    /// </summary>
    public class CPanelTable : CLayoutTable
    {
        public const string COLUMN_TYPE = "ElementType";
        public const string COLUMN_VALUE = "ElementValue";

        private static readonly CLayoutEntryType[] ALLOWED_ENTRY_TYPES =
        {
            CLayoutEntryType.Text, CLayoutEntryType.MarkdownText, CLayoutEntryType.Image,
            CLayoutEntryType.Border, CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel, CLayoutEntryType.WrapPanel,
            CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle, CLayoutEntryType.Line, CLayoutEntryType.Viewbox,
        };

        public CPanelTable(string a_strTableName, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_strTableName, COLUMN_TYPE, COLUMN_VALUE, a_dataModel)
        {
        }

        public CPanelTable(CTurboDataTable a_table, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_table, COLUMN_TYPE, COLUMN_VALUE, a_dataModel)
        {
        }

        protected override Type entryType
        {
            get { return typeof(CLayoutTableEntry); }
        }

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_ENTRY_TYPES;
        }
    }
}
