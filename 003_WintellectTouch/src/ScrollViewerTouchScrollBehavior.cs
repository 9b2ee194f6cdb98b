/*
 * Makes the touch-scroll behavior scroll the ScrollViewer it is attached to, by returning that
 * attached object as the viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input.Manipulations;
using System.Windows.Interactivity;

namespace Wintellect.Touch
{
    public class ScrollViewerTouchScrollBehavior : TouchScrollBehaviorBase<ScrollViewer>
    {
        protected override ScrollViewer AssociatedScrollViewer
        {
            get
            {
                return this.AssociatedObject;
            }
        }
    }
}
