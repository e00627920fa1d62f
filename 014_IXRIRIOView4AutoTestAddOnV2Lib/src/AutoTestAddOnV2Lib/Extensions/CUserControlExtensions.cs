/*
 * Searches the WPF visual tree depth-first for the first descendant of type T, checking each child
 * before its own subtree; returns null for a null start or when nothing matches.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;

public static class CUserControlExtensions
{
    public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
    {
        if (depObj == null) return null;
        
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
            var child = VisualTreeHelper.GetChild(depObj, i);
            var result = (child as T) ?? GetChildOfType<T>(child);
            if (result != null)
                return result;
        }

        return null;
    }
}
