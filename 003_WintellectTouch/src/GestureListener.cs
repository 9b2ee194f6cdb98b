/*
 * Turns the manipulation events of one element into gesture events. SetListenedElement must be
 * called exactly once, before any input arrives; it attaches to the element's
 * Manipulate2DBehavior, creating a non-inertial one if there is none. On a manipulation start, a
 * TouchGestureAction is created if none is pending. Deltas are then routed to its single or
 * multiple handler, and completion hands it the final position. When the action raises
 * ActionCompleted, the listener drops it, so the next start creates a fresh one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input.Manipulations;
using System.Windows.Interactivity;
using Wintellect.Touch;

namespace Wintellect.Touch
{
    public class GestureListener
    {
        #region Public Events

        public event EventHandler<GestureEventArgs> GestureBegin
        {
            // Delegate.Combine treats a null list as empty, so the first subscriber becomes the
            // whole list; Delegate.Remove returns null once the last one is gone. Every event
            // below follows the same pattern.
            add { this.GestureBeginEventHandler = (EventHandler<GestureEventArgs>)Delegate.Combine(this.GestureBeginEventHandler, value); }
            remove { this.GestureBeginEventHandler = (EventHandler<GestureEventArgs>)Delegate.Remove(this.GestureBeginEventHandler, value); }
        }
        /// <summary>
        /// The internal getter lets other types in this assembly read and invoke the subscriber
        /// list, which a plain event allows only inside its own class.
        /// </summary>
        internal EventHandler<GestureEventArgs> GestureBeginEventHandler { get; private set; }

        public event EventHandler<GestureEventArgs> GestureCompleted
        {
            add { this.GestureCompletedEventHandler = (EventHandler<GestureEventArgs>)Delegate.Combine(this.GestureCompletedEventHandler, value); }
            remove { this.GestureCompletedEventHandler = (EventHandler<GestureEventArgs>)Delegate.Remove(this.GestureCompletedEventHandler, value); }
        }
        internal EventHandler<GestureEventArgs> GestureCompletedEventHandler { get; private set; }

        public event EventHandler<GestureEventArgs> Tap
        {
            add { this.TapEventHandler = (EventHandler<GestureEventArgs>)Delegate.Combine(this.TapEventHandler, value); }
            remove { this.TapEventHandler = (EventHandler<GestureEventArgs>)Delegate.Remove(this.TapEventHandler, value); }
        }
        internal EventHandler<GestureEventArgs> TapEventHandler { get; private set; }

        public event EventHandler<GestureEventArgs> DoubleTap
        {
            add { this.DoubleTapEventHandler = (EventHandler<GestureEventArgs>)Delegate.Combine(this.DoubleTapEventHandler, value); }
            remove { this.DoubleTapEventHandler = (EventHandler<GestureEventArgs>)Delegate.Remove(this.DoubleTapEventHandler, value); }
        }
        internal EventHandler<GestureEventArgs> DoubleTapEventHandler { get; private set; }

        public event EventHandler<GestureEventArgs> Hold
        {
            add { this.HoldEventHandler = (EventHandler<GestureEventArgs>)Delegate.Combine(this.HoldEventHandler, value); }
            remove { this.HoldEventHandler = (EventHandler<GestureEventArgs>)Delegate.Remove(this.HoldEventHandler, value); }
        }
        internal EventHandler<GestureEventArgs> HoldEventHandler { get; private set; }

        public event EventHandler<DragStartedGestureEventArgs> DragStarted
        {
            add { this.DragStartedEventHandler = (EventHandler<DragStartedGestureEventArgs>)Delegate.Combine(this.DragStartedEventHandler, value); }
            remove { this.DragStartedEventHandler = (EventHandler<DragStartedGestureEventArgs>)Delegate.Remove(this.DragStartedEventHandler, value); }
        }
        internal EventHandler<DragStartedGestureEventArgs> DragStartedEventHandler { get; private set; }

        public event EventHandler<DragDeltaGestureEventArgs> DragDelta
        {
            add { this.DragDeltaEventHandler = (EventHandler<DragDeltaGestureEventArgs>)Delegate.Combine(this.DragDeltaEventHandler, value); }
            remove { this.DragDeltaEventHandler = (EventHandler<DragDeltaGestureEventArgs>)Delegate.Remove(this.DragDeltaEventHandler, value); }
        }
        internal EventHandler<DragDeltaGestureEventArgs> DragDeltaEventHandler { get; private set; }

        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted
        {
            add { this.DragCompletedEventHandler = (EventHandler<DragCompletedGestureEventArgs>)Delegate.Combine(this.DragCompletedEventHandler, value); }
            remove { this.DragCompletedEventHandler = (EventHandler<DragCompletedGestureEventArgs>)Delegate.Remove(this.DragCompletedEventHandler, value); }
        }
        internal EventHandler<DragCompletedGestureEventArgs> DragCompletedEventHandler { get; private set; }

        #endregion

        private FrameworkElement _listenedElement;
        /// <summary>
        /// The action for the gesture in progress: created on a manipulation start and set back to
        /// null once it reports completion.
        /// </summary>
        private GestureAction _currentGestureAction;

        public void SetListenedElement(FrameworkElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            // Any second call throws, even with the same element, because the handlers are already
            // attached to the first element's behavior.
            if (this._listenedElement != null)
            {
                throw new InvalidOperationException("The current implementation does not allow for resetting the listened element");
            }

            this._listenedElement = element;
            
            var behaviors = Interaction.GetBehaviors(element);

            // An existing Manipulate2DBehavior keeps its own inertia setting; a new one is added
            // to the collection straight away.
            var manipulationBehavior = behaviors.FirstOrDefault(x => x is Manipulate2DBehavior) as Manipulate2DBehavior;

            if (manipulationBehavior == null)
            {
                manipulationBehavior = new Manipulate2DBehavior
                {
                    IsInertial = false,
                };
                behaviors.Add(manipulationBehavior);
            }

            manipulationBehavior.ManipulationStarted += this.OnManipulationStarted;
            manipulationBehavior.ManipulationDelta += this.OnManipulationDelta;
            manipulationBehavior.ManipulationCompleted += this.OnManipulationCompleted;
        }

        private void OnManipulationStarted(object sender, Manipulation2DStartedEventArgs e)
        {
            this.EnsureInitialized();

            // An action that hasn't yet raised ActionCompleted is reused for the next start
            // instead of being replaced.
            if (this._currentGestureAction == null)
            {
                this._currentGestureAction = new TouchGestureAction(this._listenedElement) { Listener = this };
                this._currentGestureAction.ActionCompleted += this.HandleCurrentGestureActionCompleted;
            }

            // Initialize runs on every start, also for a reused action; the start point is passed
            // on only when it returns true.
            if (this._currentGestureAction.Initialize())
            {
                var manipulationOrigin = new Point(e.OriginX, e.OriginY);

                this._currentGestureAction.HandleSingleManipulationStarted(manipulationOrigin);
            }
        }

        private void OnManipulationDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            this.EnsureInitialized();

            if (this._currentGestureAction != null && this._currentGestureAction.IsValid)
            {
                // With no expansion on either axis, the input is handled as a single manipulation.
                // Example: origin (10,10) with a cumulative translation of (30,-5) gives position
                // (40,5) and change (30,-5).
                if (e.Delta.ExpansionX == 0 && e.Delta.ExpansionY == 0)
                {
                    var position = new Point(
                        e.OriginX + e.Cumulative.TranslationX,
                        e.OriginY + e.Cumulative.TranslationY);
                    var change = new Point(e.Cumulative.TranslationX, e.Cumulative.TranslationY);
                    this._currentGestureAction.HandleSingleManipulationDelta(position, change);
                }
                else
                {
                    var position = new Point(
                        e.OriginX + e.Cumulative.TranslationX,
                        e.OriginY + e.Cumulative.TranslationY);
                    // In this branch, the change carries this delta's scale factors instead of a
                    // translation.
                    var change = new Point(e.Delta.ScaleX, e.Delta.ScaleY);
                    this._currentGestureAction.HandleMultipleManipulationDelta(position, change);
                }
            }
        }

        private void OnManipulationCompleted(object sender, Manipulation2DCompletedEventArgs e)
        {
            this.EnsureInitialized();

            // Completion is ignored when no action exists or when the action is not valid, just as
            // deltas are.
            if (this._currentGestureAction != null && this._currentGestureAction.IsValid)
            {
                this._currentGestureAction.Release();

                var finalPosition = new Point(
                    e.OriginX + e.Total.TranslationX,
                    e.OriginY + e.Total.TranslationY);
                this._currentGestureAction.HandleManipulationCompleted(finalPosition);
            }
        }

        /// <summary>
        /// Unsubscribes first, then releases and clears the action, so that a later event from the
        /// same action can't reach this listener.
        /// </summary>
        private void HandleCurrentGestureActionCompleted(object sender, EventArgs e)
        {
            if (this._currentGestureAction != null)
            {
                this._currentGestureAction.ActionCompleted -= this.HandleCurrentGestureActionCompleted;
                this._currentGestureAction.Release();
                this._currentGestureAction = null;
            }
        }

        /// <summary>
        /// All three manipulation handlers call this first, so input that arrives before
        /// SetListenedElement throws instead of being dropped silently.
        /// </summary>
        private void EnsureInitialized()
        {
            if (this._listenedElement == null)
                throw new InvalidOperationException("The Gesture Listener must be initialized before use by calling the SetListenedElement function");
        }
    }
}
