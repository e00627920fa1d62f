using System.Windows.Controls;

namespace IXRIRIO.Common.TypeExtensions
{
    public static class CGridViewColumnExtensions
    {
        /// <summary>
        /// Sizes the column to its widest content (a column only measures again when its width
        /// changes).
        /// </summary>
        public static void AutoSizeWidth(this GridViewColumn a_column)
        {
            a_column.Width = 0.0;
            a_column.Width = double.NaN;
        }
    }
}
