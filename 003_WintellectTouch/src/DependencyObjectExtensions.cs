using System;
using System.Windows;
using System.Windows.Media;

namespace Wintellect.Touch
{
    internal static class DependencyObjectExtensions
    {
        /// <summary>
        /// Depth-first search of the visual tree for the first descendant whose type is exactly T;
        /// subclasses of T do not match. It returns null if nothing matches, including when the
        /// tree has no children yet.
        /// </summary>
        public static T GetChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            if (obj == null) throw new ArgumentNullException("obj");

            // If we are going to use a FrameworkElementFactory to load this, the class template FrameworkElementFactory structure doesn't
            // appear in the runtime VisualTreeHelper, so we can't search for a visual child within that FrameworkElementFactory context.
            DependencyObject child = null;
            for (int idx = 0; idx < VisualTreeHelper.GetChildrenCount(obj); idx++)
            {
                child = VisualTreeHelper.GetChild(obj, idx);

                if (child != null && child.GetType() == typeof(T))
                {
                    break;
                }
                else if (child != null)
                {
                    child = child.GetChild<T>();

                    if (child != null && child.GetType() == typeof(T))
                    {
                        break;
                    }
                }
            }

            // child may still hold the last non-matching element visited; the as-cast turns that
            // into null.
            return child as T;
        }
    }
}
