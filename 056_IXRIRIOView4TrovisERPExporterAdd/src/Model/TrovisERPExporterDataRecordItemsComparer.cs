using System.Collections;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Orders the items of a record for the view: errors, warnings and messages first, then the
    /// items that are exported, each group by ERP property name.
    /// </summary>
    public class TrovisERPExporterDataRecordItemsComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            TrovisERPExporterDataRecordItem a = (TrovisERPExporterDataRecordItem)x;
            TrovisERPExporterDataRecordItem b = (TrovisERPExporterDataRecordItem)y;
            int nRank = rank(a).CompareTo(rank(b));
            return nRank != 0 ? nRank : string.Compare(a.ERPPropertyName, b.ERPPropertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        private static int rank(TrovisERPExporterDataRecordItem a_item)
        {
            TrovisERPExporterDataRecordItemStates state = a_item.ExportState;
            if ((state & TrovisERPExporterDataRecordItemStates.Error) != 0) return 0;
            if ((state & TrovisERPExporterDataRecordItemStates.Warning) != 0) return 1;
            if ((state & TrovisERPExporterDataRecordItemStates.Message) != 0) return 2;
            return (state & TrovisERPExporterDataRecordItemStates.ReadyForExport) != 0 ? 3 : 4;
        }
    }
}
