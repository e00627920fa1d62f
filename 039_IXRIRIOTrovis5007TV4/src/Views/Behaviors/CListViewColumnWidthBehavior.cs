/*
 * Makes the auto-width columns of a GridView-based ListView size themselves again once the list
 * has loaded, by hooking Loaded on attach and unhooking it on detach.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace IXRIRIO.Trovis5007_TV4.Views.Behaviors
{
    /// <summary>
    ///     Behaviour that prevents the mega width that the wpf listview columns take, when set to "Width"="Auto"
    /// </summary>
    public class CListViewColumnWidthBehavior : Behavior<ListView>
    {
        #region Private Methods

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Lists whose View is not a GridView are left untouched.
            if (sender is ListView view && view.View is GridView gridView)
            {
                foreach (var column in gridView.Columns)
                {
                    var width = column.Width;
                    // A NaN width is WPF's Auto setting; columns with a fixed width are skipped.
                    if (double.IsNaN(width))
                    {
                        // Setting a fixed width and then NaN again makes WPF recompute the Auto
                        // width from the content present at load.
                        column.Width = 0;
                        column.Width = double.NaN;
                    }
                }
            }
        }

        #endregion Private Methods

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removes the handler so the ListView no longer calls this behavior after detaching.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        #endregion Protected Methods
    }
}
