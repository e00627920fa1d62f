/*
 * Attached property IsFocused that moves keyboard focus to the element it is set on whenever its
 * value changes to true, for example through a binding.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities
{
    public class FocusExtension : DependencyObject
    {
        public static bool GetIsFocused(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Defaults to false. The callback runs only on a change, so focusing the same element
        /// again needs the value set back to false first; setting false does not remove focus.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension), 
            new PropertyMetadata(false, IsFocusChanged));

        private static void IsFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                ((d as UIElement)).Focus();
        }
    }
}
