using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// The row of table "_Parameters" that a parameter an add-on serves is loaded from.
    /// </summary>
    internal static class CVirtualParameterRow
    {
        public static CTurboDataTable create(params (string column, string value)[] a_items)
        {
            CTurboDataTable table = new CTurboDataTable("_Parameters");
            foreach ((string strColumn, string strValue) in a_items) {
                table.addColumn(strColumn);
            }
            table.addRow(a_items.Select(i => i.value ?? "").ToArray());
            return table;
        }
    }
}
