/*
 * Gives the touch-scroll base the ListBox's ScrollViewer, found by a depth-first search of its
 * visual tree; a null result is not cached, so the search runs again on the next access.
 */
using System.Windows.Controls;

namespace Wintellect.Touch
{
    public class ListBoxTouchScrollBehavior : TouchScrollBehaviorBase<ListBox>
    {
        private ScrollViewer _associatedScrollViewer;

        protected override ScrollViewer AssociatedScrollViewer
        {
            get
            {
                return this._associatedScrollViewer ?? (this._associatedScrollViewer = this.AssociatedObject.GetChild<ScrollViewer>());
            }
        }
    }
}
