using System.Windows.Controls;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Extensions of the columns of a list view.
    /// </summary>
    public static class CGridViewColumnExtensions
    {
        /// <summary>
        /// Makes the column as wide as its widest content again.
        /// </summary>
        public static void AutoSizeWidth(this GridViewColumn a_column)
        {
            if (double.IsNaN(a_column.Width))
            {
                a_column.Width = a_column.ActualWidth;
            }
            a_column.Width = double.NaN;
        }
    }
}
