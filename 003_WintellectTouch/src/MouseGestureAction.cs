/*
 * A gesture action driven by the mouse. Initializing it captures the mouse on the source element
 * and succeeds only if capture is granted. Releasing it gives capture back, but only if it was
 * taken. The capture flag doubles as the initialized state, and the action reports a fixed move
 * threshold of 5.0.
 */
using System.Windows;
using System.Windows.Input;

namespace Wintellect.Touch
{
    internal class MouseGestureAction : GestureAction
    {
        private readonly FrameworkElement _mouseEventSourceItem;
        private bool _isMouseCaptured;

        public MouseGestureAction(FrameworkElement mouseEventSourceItem, UIElement currentElement)
            : base(currentElement)
        {
            this._mouseEventSourceItem = mouseEventSourceItem;
        }

        protected override bool OnInitialize()
        {
            // CaptureMouse can return false, for example when another element holds capture; the
            // action then counts as not initialized.
            this._isMouseCaptured = this._mouseEventSourceItem.CaptureMouse();
            return this._isMouseCaptured;
        }

        protected override void OnRelease()
        {
            base.OnRelease();

            if (this._isMouseCaptured)
            {
                this._mouseEventSourceItem.ReleaseMouseCapture();
                this._isMouseCaptured = false;
            }
        }

        protected override bool HasBeenInitialized
        {
            get { return this._isMouseCaptured; }
        }

        protected override double MoveThreshold
        {
            get { return 5.0; }
        }
    }
}
