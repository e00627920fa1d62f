using System;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIRIO.TurboDataSet
{
    public static class CTurboDataTableExtensions
    {
        /// <summary>
        /// Calls the action with the items of each row (in column order), row after row, or all rows
        /// at once on the thread pool when a_bParallel is set.
        /// </summary>
        public static void foreachRowDo(this CTurboDataTable a_table, Action<string[]> a_action, bool a_bParallel = false)
        {
            string[][] rows = Enumerable.Range(0, a_table.rowCount).Select(a_table.getRow).ToArray();
            if (a_bParallel)
            {
                Parallel.ForEach(rows, a_action);
                return;
            }
            foreach (string[] row in rows)
            {
                a_action(row);
            }
        }
    }
}
