/*
 * Defines the event argument types raised for gestures. The base class stores the gesture origin
 * and the current touch position. GetPosition maps the stored point into a chosen element's
 * coordinates by inverting that element's transform to the root visual. The drag subclasses add a
 * direction and a horizontal and vertical change. Their constructors are internal, so only this
 * assembly creates them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wintellect.Touch
{
	public class GestureEventArgs : EventArgs
	{
		protected Point GestureOrigin { get; private set; }
		protected Point TouchPosition { get; private set; }

		internal GestureEventArgs(Point gestureOrigin, Point position)
		{
		    this.GestureOrigin = gestureOrigin;
			this.TouchPosition = position;
		}

		public object OriginalSource { get; internal set; }

		public bool Handled { get; set; }

		public Point GetPosition(UIElement relativeTo)
		{
			return GetPosition(relativeTo, this.TouchPosition);
		}

		protected static Point GetPosition(UIElement relativeTo, Point point)
		{
			// A null element means the root visual. If no root visual exists either, the point is
			// returned unchanged.
			if (relativeTo == null)
			{
				relativeTo = Application.Current.RootVisual;
			}

			if (relativeTo != null)
			{
				// TransformToVisual(null) maps the element's coordinates to the root, so its
				// inverse maps a root point into the element. Example: for an element offset by
				// (100,50), the point (120,70) becomes (20,20).
				var t = relativeTo.TransformToVisual(null).Inverse;
				return t.Transform(point);
			}
				
			else
			{
				return point;
			}
		}
	}

	public class DragStartedGestureEventArgs : GestureEventArgs
	{
		/// <summary>
		/// Passes the origin as the touch position too, since nothing has moved when a drag starts.
		/// </summary>
		internal DragStartedGestureEventArgs(Point gestureOrigin, Orientation direction)
			: base(gestureOrigin, gestureOrigin)
		{
			this.Direction = direction;
		}

		public Orientation Direction { get; private set; }
	}

	public class DragDeltaGestureEventArgs : GestureEventArgs
	{
		internal DragDeltaGestureEventArgs(Point gestureOrigin, Point currentPosition, Point change, Orientation direction)
			: base(gestureOrigin, currentPosition)
		{
			this.HorizontalChange = change.X;
			this.VerticalChange = change.Y;
			this.Direction = direction;
		}

		public double HorizontalChange { get; private set; }
		public double VerticalChange { get; private set; }
		public Orientation Direction { get; private set; }
	}

	public class DragCompletedGestureEventArgs : DragDeltaGestureEventArgs
	{
		/// <summary>
		/// Shaped like a drag delta, with the drag's total change.
		/// </summary>
		internal DragCompletedGestureEventArgs(Point gestureOrigin, Point currentPosition, Point totalChange, Orientation direction)
			: base(gestureOrigin, currentPosition, totalChange, direction)
		{
		}
	}
}
