using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Wintellect.Touch
{
    /// <summary>
    /// Turns the manipulations of one element into the gesture events of its GestureListener. One
    /// action lives across manipulations until it raises ActionCompleted: a touch that stays within
    /// MoveThreshold is a Tap, and a second one within DoubleTapTime of it a DoubleTap; one held
    /// for HoldTime is a Hold; one moved past the threshold a drag along the axis of its larger
    /// move. GestureBegin and GestureCompleted frame each manipulation.
    /// </summary>
    internal abstract class GestureAction
    {
        internal static readonly TimeSpan DoubleTapTime = TimeSpan.FromMilliseconds(400);
        internal static readonly TimeSpan HoldTime = TimeSpan.FromMilliseconds(1000);

        private readonly UIElement _gestureElement;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private bool _isInitialized;
        private bool _isCompleted;
        private bool _isTapPending;
        private bool _isSecondTap;
        private bool _isHeld;
        private bool _isMultiTouch;
        private Orientation? _dragDirection;
        private Point _origin;
        private Point _lastChange;

        protected GestureAction(UIElement gestureElement)
        {
            this._gestureElement = gestureElement;
            this._timer.Tick += this.HandleTimerTick;
        }

        public event EventHandler ActionCompleted;

        /// <summary>
        /// The listener whose events this action raises.
        /// </summary>
        internal GestureListener Listener { get; set; }

        /// <summary>
        /// True while a manipulation is under way and the action has not completed.
        /// </summary>
        public bool IsValid
        {
            get { return this.HasBeenInitialized && !this._isCompleted; }
        }

        protected virtual bool HasBeenInitialized
        {
            get { return this._isInitialized; }
        }

        protected abstract double MoveThreshold { get; }

        /// <summary>
        /// A manipulation starts only when none is under way and OnInitialize agrees.
        /// </summary>
        public bool Initialize()
        {
            return !this.HasBeenInitialized && this.OnInitialize();
        }

        protected virtual bool OnInitialize()
        {
            this._isInitialized = true;
            return true;
        }

        public void Release()
        {
            this.OnRelease();
        }

        protected virtual void OnRelease()
        {
            this._isInitialized = false;
        }

        public void HandleSingleManipulationStarted(Point origin)
        {
            this._isSecondTap = this._isTapPending;
            this._isTapPending = this._isHeld = this._isMultiTouch = false;
            this._dragDirection = null;
            this._origin = origin;
            this.Raise(this.Listener.GestureBeginEventHandler, new GestureEventArgs(origin, origin));
            this.StartTimer(HoldTime);
        }

        /// <summary>
        /// The change is the total move since the start.
        /// </summary>
        public void HandleSingleManipulationDelta(Point position, Point change)
        {
            if (this._dragDirection == null && !this._isHeld && !this._isMultiTouch && change.Offset() > this.MoveThreshold)
            {
                this._timer.Stop();
                this._dragDirection = Math.Abs(change.X) > Math.Abs(change.Y) ? Orientation.Horizontal : Orientation.Vertical;
                this._lastChange = new Point();
                this.Raise(this.Listener.DragStartedEventHandler, new DragStartedGestureEventArgs(this._origin, this._dragDirection.Value));
            }

            if (this._dragDirection != null)
            {
                var args = new DragDeltaGestureEventArgs(this._origin, position, this._lastChange.Delta(change), this._dragDirection.Value);
                this._lastChange = change;
                this.Raise(this.Listener.DragDeltaEventHandler, args);
            }
        }

        /// <summary>
        /// More than one finger makes neither a tap, a hold nor a drag.
        /// </summary>
        public void HandleMultipleManipulationDelta(Point position, Point change)
        {
            this._timer.Stop();
            this._isMultiTouch = true;
        }

        public void HandleManipulationCompleted(Point finalPosition)
        {
            this._timer.Stop();
            var isStill = this._dragDirection == null && !this._isHeld && !this._isMultiTouch;
            if (this._dragDirection != null)
            {
                this.Raise(this.Listener.DragCompletedEventHandler,
                    new DragCompletedGestureEventArgs(this._origin, finalPosition, this._origin.Delta(finalPosition), this._dragDirection.Value));
            }
            else if (isStill)
            {
                this.Raise(this._isSecondTap ? this.Listener.DoubleTapEventHandler : this.Listener.TapEventHandler, new GestureEventArgs(this._origin, finalPosition));
            }

            this.Raise(this.Listener.GestureCompletedEventHandler, new GestureEventArgs(this._origin, finalPosition));

            // A first tap waits for a second one; anything else ends the action.
            if (isStill && !this._isSecondTap)
            {
                this._isTapPending = true;
                this.StartTimer(DoubleTapTime);
            }
            else
            {
                this.Complete();
            }
        }

        private void HandleTimerTick(object sender, EventArgs e)
        {
            this._timer.Stop();
            if (this._isTapPending)
            {
                this.Complete();
            }
            else
            {
                this._isHeld = true;
                this.Raise(this.Listener.HoldEventHandler, new GestureEventArgs(this._origin, this._origin));
            }
        }

        private void StartTimer(TimeSpan interval)
        {
            this._timer.Interval = interval;
            this._timer.Start();
        }

        private void Complete()
        {
            this._isCompleted = true;
            this._timer.Stop();
            if (this.ActionCompleted != null)
            {
                this.ActionCompleted(this, EventArgs.Empty);
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : GestureEventArgs
        {
            if (handler != null)
            {
                args.OriginalSource = this._gestureElement;
                handler(this._gestureElement, args);
            }
        }
    }
}
