/*
 * Turns drags reported by a Manipulate2DBehavior into scrolling of the ScrollViewer that a
 * subclass supplies. OnAttached reuses or adds that manipulation behavior and subscribes to its
 * three events, and OnDetaching unsubscribes. During a manipulation, the inner content presenter
 * stops taking hit tests. The first delta fixes the scroll axis, and each delta moves the viewer's
 * offset on the dispatcher. Completion restores hit testing and clears the axis.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input.Manipulations;
using System.Windows.Interactivity;

namespace Wintellect.Touch
{
    public abstract class TouchScrollBehaviorBase<T> : Behavior<T>
        where T : DependencyObject
    {
        /// <summary>
        /// Axis chosen by the first delta of a manipulation; null between manipulations.
        /// </summary>
        private Orientation? _scrollDirection;
        private Manipulate2DBehavior _manipulationBehavior;
        /// <summary>
        /// Hit-test setting saved when a manipulation starts and put back when it completes.
        /// </summary>
        private bool _originalHitTestVisibility;
        /// <summary>
        /// Null until the first delta, then fixed for the rest of this behavior's life. True when
        /// the presenter holds a VirtualizingStackPanel.
        /// </summary>
        private bool? _usesVirtualStackPanel;
        private ScrollContentPresenter _innerPresenter;

        protected abstract ScrollViewer AssociatedScrollViewer { get; }

        private ScrollContentPresenter InnerPresenter
        {
            get
            {
                // Only a non-null lookup is cached, so a presenter that is not found yet is
                // searched for again on the next access.
                return _innerPresenter
                    ?? (_innerPresenter = AssociatedObject.GetChild<ScrollContentPresenter>());
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // An existing Manipulate2DBehavior is shared; a new one is added through the dispatcher.
            var behaviors = Interaction.GetBehaviors(AssociatedObject);
            _manipulationBehavior = behaviors.FirstOrDefault(x => x is Manipulate2DBehavior) as Manipulate2DBehavior;

            if (_manipulationBehavior == null)
            {
                _manipulationBehavior = new Manipulate2DBehavior();
                // The add is deferred, but the events are subscribed below right away, so they
                // take effect once the dispatcher has added the behavior.
                AssociatedObject.Dispatcher.BeginInvoke(() => behaviors.Add(_manipulationBehavior));
            }

            _manipulationBehavior.ManipulationStarted += this.OnManipulationStarted;
            _manipulationBehavior.ManipulationDelta += this.OnManipulationDelta;
            _manipulationBehavior.ManipulationCompleted += this.OnManipulationCompleted;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unsubscribing matters when the manipulation behavior was shared, since it stays
            // attached after this one leaves.
            _manipulationBehavior.ManipulationStarted -= this.OnManipulationStarted;
            _manipulationBehavior.ManipulationDelta -= this.OnManipulationDelta;
            _manipulationBehavior.ManipulationCompleted -= this.OnManipulationCompleted;

            _manipulationBehavior = null;
        }

        private void OnManipulationStarted(object sender, Manipulation2DStartedEventArgs e)
        {
            if (InnerPresenter != null)
            {
                _originalHitTestVisibility = InnerPresenter.IsHitTestVisible;
                // Keeps the content under the finger from receiving the input while the drag
                // scrolls it.
                InnerPresenter.IsHitTestVisible = false;
            }
        }

        private void OnManipulationDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            if (!_scrollDirection.HasValue)
            {
                // The larger absolute velocity wins, and ties go vertical. For example, X=-2 and
                // Y=5 gives Vertical, which then holds until completion.
                _scrollDirection = Math.Abs(e.Velocities.LinearVelocityX) > Math.Abs(e.Velocities.LinearVelocityY)
                    ? Orientation.Horizontal
                    : Orientation.Vertical;
            }
            
            var scrollViewer = AssociatedScrollViewer;

            if (!_usesVirtualStackPanel.HasValue)
            {
                _usesVirtualStackPanel = false;
                if (InnerPresenter != null)
                {
                    var panel = InnerPresenter.GetChild<VirtualizingStackPanel>();
                    _usesVirtualStackPanel = panel != null;
                }
            }

            if (scrollViewer != null)
            {
                scrollViewer.Dispatcher.BeginInvoke(() =>
                {
                    double newOffset;
                    if (_scrollDirection == Orientation.Vertical)
                    {
                        if (_usesVirtualStackPanel == true)
                        {
                            // A virtualizing panel scrolls in viewport units, not pixels, so the
                            // pixel drag is scaled. For example, a drag of 100 px on a viewer 500
                            // px tall with ViewportHeight 5 gives a delta of 1.
                            var delta = e.Delta.TranslationY / scrollViewer.ActualHeight * scrollViewer.ViewportHeight;

                            // Continuing the example, an offset of 3 becomes 2, clamped to the
                            // range 0 to ScrollableHeight.
                            newOffset = Math.Min(scrollViewer.ScrollableHeight, Math.Max(0, scrollViewer.VerticalOffset - delta));
                        }
                        else
                        {
                            // Pixel offsets move by exactly the drag and are passed on unclamped.
                            newOffset = scrollViewer.VerticalOffset - e.Delta.TranslationY;
                        }

                        scrollViewer.ScrollToVerticalOffset(newOffset);
                    }
                    else
                    {
                        if (_usesVirtualStackPanel == true)
                        {
                            // Same scaling as the vertical case, using width.
                            var delta = e.Delta.TranslationX / scrollViewer.ActualWidth * scrollViewer.ViewportWidth;

                            newOffset = Math.Min(scrollViewer.ScrollableWidth, Math.Max(0, scrollViewer.HorizontalOffset - delta));
                        }
                        else
                        {
                            newOffset = scrollViewer.HorizontalOffset - e.Delta.TranslationX;
                        }

                        scrollViewer.ScrollToHorizontalOffset(newOffset);
                    }

                    // Forces layout so that the offsets read by the next delta reflect this
                    // scroll.
                    scrollViewer.UpdateLayout();
                });
            }
        }

        private void OnManipulationCompleted(object sender, Manipulation2DCompletedEventArgs e)
        {
            // Clearing the axis lets the next manipulation choose its own.
            _scrollDirection = null;

            if (InnerPresenter != null)
            {
                InnerPresenter.IsHitTestVisible = _originalHitTestVisibility;
            }
        }
    }
}
