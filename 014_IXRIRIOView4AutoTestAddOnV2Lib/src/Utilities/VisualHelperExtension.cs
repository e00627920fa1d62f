/*
 * Static helpers that walk the WPF visual tree through VisualTreeHelper. One searches downward for
 * the first descendant that matches a predicate. The other searches upward for the nearest
 * ancestor of a given type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities
{
    public class VisualHelperExtension
    {
        /// <summary>
        /// Depth-first search: each child is tested, then its whole subtree is searched before the
        /// next sibling. It returns null for a null parent or when nothing matches.
        /// </summary>
        public static DependencyObject? FindChild(DependencyObject parent, Func<DependencyObject, bool> predicate)
        {
            if (parent == null)
            {
                return null;
            }

            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (predicate(child))
                {
                    return child;
                }
                var foundChild = FindChild(child, predicate);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts at the child's parent, so the child itself is never returned even when it is of
        /// type T. It returns null when the root is reached without a match.
        /// </summary>
        public static T? FindVisualParent<T>(DependencyObject? child) where T : DependencyObject
        {
            if (child == null)
            {
                return null;
            }

            // Get the parent of the child object
            DependencyObject? parentObject = VisualTreeHelper.GetParent(child);

            // If no parent found, return null
            if (parentObject == null)
            {
                return null;
            }

            // Check if the parent object matches the desired type
            if (parentObject is T foundParent)
            {
                return foundParent;
            }

            // Recursively search for the parent
            return FindVisualParent<T>(parentObject);
        }
    }
}
