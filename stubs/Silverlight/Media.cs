// Stand-in for Silverlight's System.Windows.Media: brushes, transforms, clip geometry and the
// visual tree's children.
namespace System.Windows.Media
{
    /// <summary>
    /// Silverlight's Brush is abstract and has no Color; this stub is a concrete brush that holds
    /// its colour as a string.
    /// </summary>
    public class Brush
    {
        public Brush(string color)
        {
            this.Color = color;
        }

        public string Color { get; private set; }
    }

    public abstract class Transform
    {
    }

    /// <summary>
    /// Only scale and translation: Silverlight's CompositeTransform also has rotation, skew and
    /// centre properties.
    /// </summary>
    public class CompositeTransform : Transform
    {
        public CompositeTransform()
        {
            this.ScaleX = this.ScaleY = 1;
        }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double TranslateX { get; set; }

        public double TranslateY { get; set; }
    }

    /// <summary>Scales, then offsets: all that CompositeTransform's scale and translation make.</summary>
    public class GeneralTransform
    {
        private readonly double _scaleX, _scaleY, _offsetX, _offsetY;

        internal GeneralTransform(double scaleX, double scaleY, double offsetX, double offsetY)
        {
            this._scaleX = scaleX;
            this._scaleY = scaleY;
            this._offsetX = offsetX;
            this._offsetY = offsetY;
        }

        public GeneralTransform Inverse
        {
            get { return new GeneralTransform(1 / this._scaleX, 1 / this._scaleY, -this._offsetX / this._scaleX, -this._offsetY / this._scaleY); }
        }

        public Point Transform(Point point)
        {
            return new Point(point.X * this._scaleX + this._offsetX, point.Y * this._scaleY + this._offsetY);
        }

        /// <summary>This transform followed by the given one (none: unchanged).</summary>
        internal GeneralTransform Then(CompositeTransform next)
        {
            return next == null
                ? this
                : new GeneralTransform(this._scaleX * next.ScaleX, this._scaleY * next.ScaleY,
                    this._offsetX * next.ScaleX + next.TranslateX, this._offsetY * next.ScaleY + next.TranslateY);
        }
    }

    public abstract class Geometry
    {
    }

    public class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as UIElement;
            return element == null ? 0 : element.VisualChildren.Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren[childIndex];
        }
    }
}
