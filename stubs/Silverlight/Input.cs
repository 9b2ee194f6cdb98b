// Stand-in for Silverlight's System.Windows.Input: mouse button arguments, and touch points fed in
// by the host runner or an example.
using System.Linq;
using System.Windows.Input.Manipulations;
using System.Windows.Interactivity;

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }

    public enum TouchAction
    {
        Down,
        Move,
        Up,
    }

    public static class Touch
    {
        /// <summary>
        /// Input API of the stand-in: a finger goes down, moves or comes up on the element, at a
        /// position of the root visual and a time in milliseconds; its Manipulate2DBehavior takes it.
        /// </summary>
        public static void Report(UIElement element, TouchAction action, int id, Point position, int timestamp)
        {
            foreach (var behavior in Interaction.GetBehaviors(element).OfType<Manipulate2DBehavior>().ToList())
            {
                behavior.Report(action, id, position, timestamp);
            }
        }
    }
}
