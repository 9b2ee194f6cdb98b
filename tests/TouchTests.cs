/*
 * Drives the Wintellect.Touch pieces with simulated fingers through the Pinch, Drag and Finger
 * helpers, on elements built by Frame, Listen and ScrollTargets. Dispatcher.Run between steps lets
 * queued and timed work take place, such as motion after a release. ElementResizingBehavior is
 * checked for scale, translation, clip and its limit switches. GestureListener is checked for the
 * gesture events and positions it reports. The scroll behaviors and TouchableComboBox are checked
 * for offsets and drop-down handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Silverlight;
using Wintellect.Touch;
using Xunit;
using static Examples.Examples;

namespace Tests
{
    public class ElementResizingTests
    {
        /// <summary>
        /// The photo starts at the same size as its frame, 300 by 200, so at scale 1 it fills the
        /// frame exactly.
        /// </summary>
        private readonly Border _photo = new Border { Width = 300, Height = 200 };
        private readonly Grid _frame = new Grid { Width = 300, Height = 200 };
        private readonly ElementResizingBehavior _resizing;

        public ElementResizingTests()
        {
            this._resizing = Frame(this._photo, this._frame);
        }

        private CompositeTransform Transform
        {
            get { return (CompositeTransform)this._photo.RenderTransform; }
        }

        [Fact]
        public void PinchScalesDragPansAndTheParentIsClippedUntilDetached()
        {
            // Going by the asserts, Pinch with 50 then 100 doubles the scale, and with 100 then 50
            // halves it when the minimum is off.
            Pinch(this._photo, 150, 100, 50, 100);
            Assert.Equal(new[] { 2.0, 2.0, 0, 0 }, new[] { this.Transform.ScaleX, this.Transform.ScaleY, this.Transform.TranslateX, this.Transform.TranslateY });

            Drag(this._photo, 150, 100, -20, -10);
            var released = this.Transform.TranslateX;
            // At release the photo has moved by exactly -20. The run lets it keep going the same
            // way, but only as far as the bounds allow: at scale 2 the 600 by 400 photo may slide
            // at most 300 left and 200 up.
            Dispatcher.Run(800);
            Assert.InRange(released, -20.1, -19.9);
            Assert.InRange(this.Transform.TranslateX, -300, -21);
            Assert.InRange(this.Transform.TranslateY, -200, -11);

            Assert.Equal(new Rect(0, 0, 300, 200), ((RectangleGeometry)this._frame.Clip).Rect);
            // The clip follows the frame's new width at once, with no further gesture.
            this._frame.Width = 400;
            Assert.Equal(new Rect(0, 0, 400, 200), ((RectangleGeometry)this._frame.Clip).Rect);

            // Once the behavior is detached, drags no longer move the photo.
            Interaction.GetBehaviors(this._photo).Remove(this._resizing);
            var before = this.Transform.TranslateX;
            Drag(this._photo, 150, 100, 30, 0);
            Assert.Equal(before, this.Transform.TranslateX);
        }

        [Fact]
        public void ScaleStaysAtLeastOneWhileLimitedAndIsRaisedAtOnceWhenTheLimitReturns()
        {
            // With the minimum limited, shrinking stops at scale 1. Switching the limit back on
            // raises a scale of 0.5 straight to 1, with no gesture.
            Pinch(this._photo, 150, 100, 100, 50);
            Assert.Equal(1, this.Transform.ScaleX);

            this._resizing.LimitMinimumScaleToOriginalSize = false;
            Pinch(this._photo, 150, 100, 100, 50);
            Assert.Equal(0.5, this.Transform.ScaleX);

            this._resizing.LimitMinimumScaleToOriginalSize = true;
            Assert.Equal(1, this.Transform.ScaleX);
        }

        [Fact]
        public void TranslationStaysWithinTheParentWhileLimitedAndClipFollowsItsSetting()
        {
            Pinch(this._photo, 150, 100, 50, 100);
            // At scale 2 the photo overhangs the frame by 300 and 200. With translation limited it
            // can't move right or down from 0,0, so the +40,+40 drag leaves it there.
            Drag(this._photo, 150, 100, 40, 40);
            Assert.Equal(new[] { 0.0, 0 }, new[] { this.Transform.TranslateX, this.Transform.TranslateY });

            this._resizing.LimitTranslationToParentBounds = false;
            Drag(this._photo, 150, 100, 40, 0);
            Dispatcher.Run(800);
            Assert.True(this.Transform.TranslateX > 40);

            this._resizing.LimitTranslationToParentBounds = true;
            // Turning the limit back on pulls the translation back at once, here to 0.
            Assert.Equal(0, this.Transform.TranslateX);

            // Smaller than its parent, the element is held against the parent's far edges.
            this._frame.Width = 700;
            // Toggling the limit off and on applies it to the new width, so the 600-wide photo in
            // the 700-wide frame is pushed to 700 - 600 = 100.
            this._resizing.LimitTranslationToParentBounds = false;
            this._resizing.LimitTranslationToParentBounds = true;
            Assert.Equal(100, this.Transform.TranslateX);

            // With ClipToParent false the frame has no clip. Setting it true again clips to the
            // frame's current size, 700 by 200.
            this._resizing.ClipToParent = false;
            Assert.Null(this._frame.Clip);
            this._resizing.ClipToParent = true;
            Assert.Equal(new Rect(0, 0, 700, 200), ((RectangleGeometry)this._frame.Clip).Rect);
        }

        [Fact]
        public void LimitsTurnedOnBeforeTheFirstLoadedWaitForTheParent()
        {
            var photo = new Border { Width = 300, Height = 200 };
            var resizing = new ElementResizingBehavior { LimitMinimumScaleToOriginalSize = false, LimitTranslationToParentBounds = false };
            Interaction.GetBehaviors(photo).Add(resizing);
            // The limits go on before the photo has a parent or a Loaded event, and the scale is
            // still 1 afterwards.
            resizing.LimitMinimumScaleToOriginalSize = true;
            resizing.LimitTranslationToParentBounds = true;

            Assert.Equal(1, ((CompositeTransform)photo.RenderTransform).ScaleX);
        }
    }

    public class GestureListenerTests
    {
        /// <summary>
        /// The pad's transform offsets it by 100,50, so a touch at 150,100 reports 50,50 relative
        /// to the pad.
        /// </summary>
        private readonly Border _pad = new Border { Width = 200, Height = 200, RenderTransform = new CompositeTransform { TranslateX = 100, TranslateY = 50 } };
        private readonly List<string> _events = new List<string>();
        private readonly GestureListener _listener;

        public GestureListenerTests()
        {
            this._listener = Listen(this._pad, (name, e) => this._events.Add(name.Replace("Gesture", "") + " " + e.GetPosition(this._pad)));
        }

        private string[] Take()
        {
            var events = this._events.ToArray();
            this._events.Clear();
            return events;
        }

        [Fact]
        public void TouchesBecomeTapDoubleTapHoldAndDragRelativeToTheElement()
        {
            Drag(this._pad, 150, 100, 0, 0);
            Dispatcher.Run(500);
            Assert.Equal(new[] { "Begin 50,50", "Tap 50,50", "Completed 50,50" }, this.Take());

            // The run after the single tap left it standing alone. These two drags come back to
            // back, so the second one is reported as a DoubleTap.
            Drag(this._pad, 150, 100, 0, 0);
            Drag(this._pad, 150, 100, 0, 0);
            Assert.Equal(new[] { "Begin 50,50", "Tap 50,50", "Completed 50,50", "Begin 50,50", "DoubleTap 50,50", "Completed 50,50" }, this.Take());

            Finger(this._pad, TouchAction.Down, 1, 150, 100);
            // Keeping the finger down through the run turns the touch into Hold instead of Tap.
            Dispatcher.Run(1100);
            Finger(this._pad, TouchAction.Up, 1, 150, 100);
            Assert.Equal(new[] { "Begin 50,50", "Hold 50,50", "Completed 50,50" }, this.Take());

            // The 20,-80 move is mostly vertical, so the drag is Vertical. Its deltas 10,-40,
            // 5,-20 and 5,-20 add up to the whole move, and the position goes from 50,50 to
            // 70,-30.
            Drag(this._pad, 150, 100, 20, -80);
            Assert.Equal(new[] { "Begin 50,50", "DragStarted Vertical 50,50", "DragDelta 10,-40 60,10", "DragDelta 5,-20 65,-10",
                "DragDelta 5,-20 70,-30", "DragCompleted 20,-80 Vertical 70,-30", "Completed 70,-30" }, this.Take());

            // Null is refused with ArgumentNullException, and a second element with
            // InvalidOperationException.
            Assert.Throws<ArgumentNullException>(() => this._listener.SetListenedElement(null));
            Assert.Throws<InvalidOperationException>(() => this._listener.SetListenedElement(new Border()));
        }

        [Fact]
        public void AMoveWithinTheThresholdIsStillATapAndTapsApartAreTwoTaps()
        {
            // A 16,16 move still counts as a tap, reported at 66,66. The 500 run between the taps
            // keeps the second one from becoming a DoubleTap.
            Drag(this._pad, 150, 100, 16, 16);
            Dispatcher.Run(500);
            Drag(this._pad, 150, 100, 0, 0);
            Dispatcher.Run(500);

            Assert.Equal(new[] { "Begin 50,50", "Tap 66,66", "Completed 66,66", "Begin 50,50", "Tap 50,50", "Completed 50,50" }, this.Take());
        }
    }

    public class TouchScrollTests
    {
        [Fact]
        public void DragsScrollAListBoxInItemsAndAScrollViewerInPixelsWithinBounds()
        {
            ListBox list;
            ScrollViewer viewer;
            var listViewer = ScrollTargets(out list, out viewer);
            var presenter = Host.Descendants(list).OfType<ScrollContentPresenter>().Single();

            // While the finger moves, the list's ScrollContentPresenter stops taking hit tests; it
            // gets them back on release.
            Finger(list, TouchAction.Down, 1, 100, 50);
            Finger(list, TouchAction.Move, 1, 100, 10);
            Assert.False(presenter.IsHitTestVisible);
            Finger(list, TouchAction.Move, 1, 90, -10);
            Finger(list, TouchAction.Up, 1, 90, -10);
            Assert.True(presenter.IsHitTestVisible);
            // A 60-pixel upward move, from 50 to -10, gives the list a vertical offset of 3,
            // counted in items. The long drag that follows stops at 15.
            Assert.Equal(new[] { 0, 3.0 }, new[] { listViewer.HorizontalOffset, listViewer.VerticalOffset });
            Drag(list, 100, 50, 0, -400);
            Assert.Equal(15, listViewer.VerticalOffset);

            // The viewer scrolls in pixels, opposite to the finger. Dragging 60 left gives a
            // horizontal offset of 60, a 500 drag up stops at 300, and a 100 drag right from 60
            // stops at 0.
            Drag(viewer, 100, 50, -60, -20);
            Assert.Equal(new[] { 60, 0.0 }, new[] { viewer.HorizontalOffset, viewer.VerticalOffset });
            Drag(viewer, 100, 50, 0, -500);
            Drag(viewer, 100, 50, 100, 0);
            Assert.Equal(new[] { 0, 300.0 }, new[] { viewer.HorizontalOffset, viewer.VerticalOffset });
        }

        [Fact]
        public void TouchableComboBoxScrollsByTouchAndClosesOnlyOnSelection()
        {
            var combo = new TouchableComboBox { Width = 200, Height = 100, ItemsSource = new[] { "red", "green", "blue" } };
            // Setting RootVisual applies the combo's template and queues Loaded, which the run
            // delivers before the drop-down opens.
            new Application().RootVisual = combo;
            Dispatcher.Run(0);
            combo.IsDropDownOpen = true;

            // A mouse-up on an item neither selects it nor closes the drop-down; only setting
            // SelectedItem closes it.
            Host.Descendants(combo).OfType<ComboBoxItem>().ElementAt(1).RaiseMouseLeftButtonUp();

            Assert.Single(Interaction.GetBehaviors((ScrollViewer)combo.FindName("ScrollViewer")).OfType<ScrollViewerTouchScrollBehavior>());
            Assert.True(combo.IsDropDownOpen);
            Assert.Null(combo.SelectedItem);
            combo.SelectedItem = "blue";
            Assert.False(combo.IsDropDownOpen);
        }
    }
}
