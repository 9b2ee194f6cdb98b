/*
 * Lets a FrameworkElement be pinch-scaled and panned inside its parent by writing each
 * Manipulate2DBehavior delta into a CompositeTransform on the element. OnAttached makes sure that
 * transform exists, reuses or creates the manipulation behavior and subscribes to it. On the
 * element's first Loaded it also captures the parent, which supplies the bounds for clipping and
 * clamping. Each delta multiplies the scale and clamps it with GetNormalizedScales, then adds the
 * translation and clamps it with GetNormalizedTranslations using the new scale. Changing a limit
 * property reapplies the same clamps to the current transform. Until the parent is known, every
 * delta, clamp and clip path returns without effect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input.Manipulations;
using System.Windows.Interactivity;
using System.Windows.Media;
using Wintellect.Touch;

namespace Wintellect.Touch
{
    public class ElementResizingBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Defaults to true; each change rebuilds or removes the parent's clip through the instance
        /// OnClipToParentChanged.
        /// </summary>
        public static readonly DependencyProperty ClipToParentProperty =
            DependencyProperty.Register("ClipToParent", typeof(bool), typeof(ElementResizingBehavior), new PropertyMetadata(true, OnClipToParentChanged));
        /// <summary>
        /// Defaults to true; when on, neither axis can scale below 1, the element's untransformed
        /// size.
        /// </summary>
        public static readonly DependencyProperty LimitMinimumScaleToOriginalSizeProperty =
            DependencyProperty.Register("LimitMinimumScaleToOriginalSize", typeof(bool), typeof(ElementResizingBehavior), new PropertyMetadata(true, OnLimitMinimumScaleToOriginalSizeChanged));
        /// <summary>
        /// Defaults to true; when on, translation is kept within the range computed in
        /// GetNormalizedTranslations.
        /// </summary>
        public static readonly DependencyProperty LimitTranslationToParentBoundsProperty =
            DependencyProperty.Register("LimitTranslationToParentBounds", typeof(bool), typeof(ElementResizingBehavior), new PropertyMetadata(true, OnLimitTranslationToParentBoundsChanged));

        /// <summary>
        /// Holds either the Manipulate2DBehavior that was already on the element or one created in
        /// OnAttached; its delta events drive every change to the transform.
        /// </summary>
        private Manipulate2DBehavior _manipulationBehavior;

        /// <summary>
        /// Set once, in the first Loaded handler, and only to a FrameworkElement parent. It stays
        /// null before that or when the parent has another type, and the clip and clamp paths then
        /// do nothing.
        /// </summary>
        private FrameworkElement _associatedObjectParent;

        #region Behavior<FrameworkElement> Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            // OnManipulationDelta and the property handlers cast RenderTransform to
            // CompositeTransform, so any other transform on the element is replaced here and its
            // effect is lost.
            if (!(this.AssociatedObject.RenderTransform is CompositeTransform))
            {
                this.AssociatedObject.RenderTransform = new CompositeTransform();
            }

            var behaviors = Interaction.GetBehaviors(this.AssociatedObject);

            // An existing Manipulate2DBehavior is reused with whatever inertia settings it already
            // has; only when there is none is an inertial one created.
            this._manipulationBehavior = behaviors.FirstOrDefault(x => x is Manipulate2DBehavior) as Manipulate2DBehavior;

            if (this._manipulationBehavior == null)
            {
                this._manipulationBehavior = new Manipulate2DBehavior
                {
                    IsInertial = true,
                    InertiaDeceleration = 0.00144,
                };

                // Attempt to update the UI from its own dispatcher thread to prevent a thread mismatch exception that can occur for
                // certain initialization scenarios
                this.AssociatedObject.Dispatcher.BeginInvoke(() => behaviors.Add(this._manipulationBehavior));
            }

            // Handlers are attached at once, even when a newly created behavior only joins the
            // element's behavior collection later, through the dispatcher call above.
            this._manipulationBehavior.ManipulationStarted += this.OnManipulationStarted;
            this._manipulationBehavior.ManipulationDelta += this.OnManipulationDelta;
            this._manipulationBehavior.ManipulationCompleted += this.OnManipulationCompleted;

            RoutedEventHandler loadedHandler = null;
            // Removes itself as its first step, so it runs for the first Loaded only; a later
            // reload does not capture the parent again or add a second SizeChanged subscription.
            loadedHandler = (o, e) =>
            {
                this.AssociatedObject.Loaded -= loadedHandler;

                this._associatedObjectParent = this.AssociatedObject.Parent as FrameworkElement;

                if (this._associatedObjectParent != null)
                {
                    this._associatedObjectParent.SizeChanged += this.HandleAssociatedObjectParentSizeChanged;
                }

                // Need to call this because it requires bounds information which isn't always present at construction time
                this.OnClipToParentChanged();
            };

            this.AssociatedObject.Loaded += loadedHandler;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Unhooks the handlers that OnAttached added; the manipulation behavior itself stays
            // in the element's behavior collection.
            this._manipulationBehavior.ManipulationStarted -= this.OnManipulationStarted;
            this._manipulationBehavior.ManipulationDelta -= this.OnManipulationDelta;
            this._manipulationBehavior.ManipulationCompleted -= this.OnManipulationCompleted;

            if (this._associatedObjectParent != null)
            {
                this._associatedObjectParent.SizeChanged -= this.HandleAssociatedObjectParentSizeChanged;
            }

            this._manipulationBehavior = null;
        }

        #endregion

        #region Manipulation Event Handlers

        private void OnManipulationStarted(object sender, Manipulation2DStartedEventArgs e)
        {
        }

        /// <summary>
        /// Scale is applied before translation so that the translation bounds come from the new
        /// scaled size. Example: ScaleX 1.2 with Delta.ScaleX 0.5 gives 0.6, which becomes 1 while
        /// LimitMinimumScaleToOriginalSize is on.
        /// </summary>
        private void OnManipulationDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            // Before the first Loaded there are no parent bounds, so manipulation leaves the
            // transform unchanged.
            if (this._associatedObjectParent == null)
            {
                return;
            }

            // The cast relies on OnAttached having installed a CompositeTransform; it throws if
            // RenderTransform has since been replaced with another kind.
            var currentTransform = (CompositeTransform)this.AssociatedObject.RenderTransform;

            // Attempt to scale, but ensure that the operation doesn't violate and scale restrictions already in place
            var desiredXScale = currentTransform.ScaleX * e.Delta.ScaleX;
            var desiredYScale = currentTransform.ScaleY * e.Delta.ScaleY;
            var normalizedScale = this.GetNormalizedScales(desiredXScale, desiredYScale);

            currentTransform.ScaleX = normalizedScale.X;
            currentTransform.ScaleY = normalizedScale.Y;

            // Attempt to translate the image, but ensure that the translation stays within the limits
            // based on the current scale factor
            var desiredXTranslation = currentTransform.TranslateX + e.Delta.TranslationX;
            var desiredYTranslation = currentTransform.TranslateY + e.Delta.TranslationY;
            // Reads ScaleX and ScaleY back from the transform, so the clamp uses the scale that
            // was actually applied.
            var normalizedTranslation =
                this.GetNormalizedTranslations(currentTransform.ScaleX, currentTransform.ScaleY, desiredXTranslation, desiredYTranslation);

            currentTransform.TranslateX = normalizedTranslation.X;
            currentTransform.TranslateY = normalizedTranslation.Y;
        }

        private void OnManipulationCompleted(object sender, Manipulation2DCompletedEventArgs e)
        {
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// The clip rectangle is taken from the parent's ActualWidth and ActualHeight, so it has to
        /// be rebuilt whenever they change.
        /// </summary>
        private void HandleAssociatedObjectParentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.OnClipToParentChanged();
        }

        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// Initially set to True
        /// </summary>
        public bool ClipToParent
        {
            get { return (bool)this.GetValue(ClipToParentProperty); }
            set { this.SetValue(ClipToParentProperty, value); }
        }

        private static void OnClipToParentChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var behavior = (ElementResizingBehavior)source;

            if (behavior != null)
            {
                behavior.OnClipToParentChanged();
            }
        }

        private void OnClipToParentChanged()
        {
            if (this._associatedObjectParent == null)
            {
                return;
            }

            // The rectangle covers the parent from its origin to its current actual size, so any
            // part of the scaled or moved element outside the parent is hidden. Turning the
            // property off sets the parent's Clip to null, which also removes a clip set
            // elsewhere.
            this._associatedObjectParent.Clip = this.ClipToParent ?
                new RectangleGeometry { Rect = new Rect(0, 0, this._associatedObjectParent.ActualWidth, this._associatedObjectParent.ActualHeight) } :
                null;
        }

        /// <summary>
        /// Initially set to True
        /// </summary>
        public bool LimitMinimumScaleToOriginalSize
        {
            get { return (bool)this.GetValue(LimitMinimumScaleToOriginalSizeProperty); }
            set { this.SetValue(LimitMinimumScaleToOriginalSizeProperty, value); }
        }

        private static void OnLimitMinimumScaleToOriginalSizeChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var behavior = (ElementResizingBehavior)source;
            behavior.OnLimitMinimumScaleToOriginalSizeChanged();
        }

        private void OnLimitMinimumScaleToOriginalSizeChanged()
        {
            // Turning the limit off leaves the current transform as it is. Turning it on clamps
            // right away, and translation is clamped again because the scale may have grown.
            // Before the first Loaded there is no parent to clamp against, as in OnManipulationDelta.
            if (this.LimitMinimumScaleToOriginalSize && this._associatedObjectParent != null)
            {
                var currentTransform = (CompositeTransform)this.AssociatedObject.RenderTransform;

                var normalizedScale = this.GetNormalizedScales(currentTransform.ScaleX, currentTransform.ScaleY);

                currentTransform.ScaleX = normalizedScale.X;
                currentTransform.ScaleY = normalizedScale.Y;

                var normalizedTranslation =
                    this.GetNormalizedTranslations(currentTransform.ScaleX, currentTransform.ScaleY, currentTransform.TranslateX, currentTransform.TranslateY);

                currentTransform.TranslateX = normalizedTranslation.X;
                currentTransform.TranslateY = normalizedTranslation.Y;
            }
        }

        /// <summary>
        /// Initially set to True
        /// </summary>
        public bool LimitTranslationToParentBounds
        {
            get { return (bool)this.GetValue(LimitTranslationToParentBoundsProperty); }
            set { this.SetValue(LimitTranslationToParentBoundsProperty, value); }
        }

        private static void OnLimitTranslationToParentBoundsChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var behavior = (ElementResizingBehavior)source;
            behavior.OnLimitTranslationToParentBoundsChanged();
        }

        /// <summary>
        /// Turning the limit off leaves the current translation unchanged; turning it on clamps it
        /// straight away, once the parent is known.
        /// </summary>
        private void OnLimitTranslationToParentBoundsChanged()
        {
            if (this.LimitTranslationToParentBounds && this._associatedObjectParent != null)
            {
                var currentTransform = (CompositeTransform)this.AssociatedObject.RenderTransform;

                var normalizedTranslation =
                    this.GetNormalizedTranslations(currentTransform.ScaleX, currentTransform.ScaleY, currentTransform.TranslateX, currentTransform.TranslateY);

                currentTransform.TranslateX = normalizedTranslation.X;
                currentTransform.TranslateY = normalizedTranslation.Y;
            }
        }

        #endregion  

        /// <summary>
        /// Each axis is handled on its own. With the limit on, a value under 1 is raised to 1 (0.6
        /// becomes 1, while 1.3 is kept); with it off, both desired values are returned unchanged.
        /// </summary>
        private Point GetNormalizedScales(double desiredXScale, double desiredYScale)
        {
            var normalizedScale = new Point(desiredXScale, desiredYScale);

            if (this.LimitMinimumScaleToOriginalSize)
            {
                normalizedScale.X = Math.Max(desiredXScale, 1);
                normalizedScale.Y = Math.Max(desiredYScale, 1);
            }

            return normalizedScale;
        }

        /// <summary>
        /// Requires _associatedObjectParent to be non-null, which every caller checks first. The
        /// bounds are computed even when the limit is off, but they are applied only when it is on.
        /// </summary>
        private Point GetNormalizedTranslations(double xScale, double yScale, double desiredXTranslation, double desiredYTranslation)
        {
            var normalizedTranslation = new Point(desiredXTranslation, desiredYTranslation);

            var scaledWidth = this.AssociatedObject.ActualWidth * xScale;
            // The lower bound is the scaled size minus the parent's size, negated. Example: width
            // 200 at scale 1.5 is 300 wide, so in a parent 200 wide the minimum X translation is
            // -100.
            var minimumXTranslation = -1 * (scaledWidth - this._associatedObjectParent.ActualWidth);

            var scaledHeight = this.AssociatedObject.ActualHeight * yScale;
            var minimumYTranslation = -1 * (scaledHeight - this._associatedObjectParent.ActualHeight);

            if (this.LimitTranslationToParentBounds)
            {
                // Min caps the value at 0, then Max raises it to the lower bound. With a lower
                // bound of -100, a desired 20 becomes 0 and a desired -150 becomes -100. When the
                // lower bound is positive, it wins.
                normalizedTranslation.X = Math.Max(Math.Min(desiredXTranslation, 0), minimumXTranslation);
                normalizedTranslation.Y = Math.Max(Math.Min(desiredYTranslation, 0), minimumYTranslation);
            }

            return normalizedTranslation;
        }
    }
}
