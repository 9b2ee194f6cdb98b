/*
 * Gesture action for an element whose movement threshold is fixed at 30, passing that element to
 * the base class.
 */
using System.Windows;

namespace Wintellect.Touch
{
    internal class TouchGestureAction : GestureAction
    {
        public TouchGestureAction(UIElement gestureElement)
            : base(gestureElement)
        {
        }

        protected override double MoveThreshold
        {
            get
            {
                return 30;
            }
        }
    }
}
