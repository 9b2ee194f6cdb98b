// Stand-in for Silverlight's System.Windows (the runtime of the browser plug-in): the application,
// dependency objects and the element tree, with no rendering and no layout engine.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        private UIElement _rootVisual;

        public Application()
        {
            Current = this;
            this.Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; private set; }

        public UIElement RootVisual
        {
            get { return this._rootVisual; }
            set
            {
                this._rootVisual = value;
                value.Join();
            }
        }

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>Host API: the plug-in raises Startup through the dispatcher once the package is loaded.</summary>
        public void RaiseStartup()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() => this.Startup?.Invoke(this, new StartupEventArgs()));
        }

        /// <summary>Host API: the plug-in raises Exit when the page goes.</summary>
        public void RaiseExit()
        {
            this.Exit?.Invoke(this, EventArgs.Empty);
        }

        internal bool Handle(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception, false);
            this.UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class SilverlightHost
    {
        /// <summary>The app package's address; the host runner sets it.</summary>
        public Uri Source { get; set; }
    }

    public class Deployment : DependencyObject
    {
        private static readonly Deployment Instance = new Deployment();

        public static Deployment Current { get { return Instance; } }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Dispatcher.Instance; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this._values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var old = this.GetValue(dp);
            this._values[dp] = value;
            if (!Equals(old, value) && dp.Metadata.PropertyChangedCallback != null)
            {
                // The args carry nothing here, so a callback can't learn the old value, the new
                // value or the property from them; Silverlight's
                // DependencyPropertyChangedEventArgs gives OldValue, NewValue and Property.
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs());
            }
        }
    }

    public class DependencyProperty
    {
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // The name and both types are ignored and nothing is checked, so only the metadata is
            // kept; Silverlight registers the property under its name for the owner type.
            return new DependencyProperty { Metadata = typeMetadata };
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }

        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public struct DependencyPropertyChangedEventArgs
    {
    }

    public class UIElement : DependencyObject
    {
        private static UIElement _mouseCaptor;
        internal readonly List<UIElement> VisualChildren = new List<UIElement>();
        internal UIElement VisualParent;

        public UIElement()
        {
            this.IsHitTestVisible = true;
        }

        public Transform RenderTransform { get; set; }

        public Geometry Clip { get; set; }

        public bool IsHitTestVisible { get; set; }

        /// <summary>
        /// Without layout every element sits at its parent's origin, so only the render transforms
        /// between this element and the visual (null: the root) move it.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            var transform = new GeneralTransform(1, 1, 0, 0);
            for (var element = this; element != null && element != visual; element = element.VisualParent)
            {
                transform = transform.Then(element.RenderTransform as CompositeTransform);
            }
            return transform;
        }

        public bool CaptureMouse()
        {
            if (_mouseCaptor != null && _mouseCaptor != this)
            {
                return false;
            }
            _mouseCaptor = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            if (_mouseCaptor == this)
            {
                _mouseCaptor = null;
            }
        }

        internal void AddVisual(UIElement child)
        {
            if (child == null)
            {
                return;
            }
            child.VisualParent = this;
            this.VisualChildren.Add(child);
            (child as FrameworkElement)?.RefreshDataContext();
            var root = this;
            while (root.VisualParent != null)
            {
                root = root.VisualParent;
            }
            if (Application.Current != null && root == Application.Current.RootVisual)
            {
                child.Join();
            }
        }

        internal void RemoveVisual(UIElement child)
        {
            if (child != null && this.VisualChildren.Remove(child))
            {
                child.VisualParent = null;
            }
        }

        /// <summary>The element joins the tree under the root visual: templates apply, Loaded comes through the dispatcher.</summary>
        internal void Join()
        {
            (this as Control)?.ApplyTemplate();
            var element = this as FrameworkElement;
            if (element != null)
            {
                this.Dispatcher.BeginInvoke(element.RaiseLoaded);
            }
            foreach (var child in this.VisualChildren.ToList())
            {
                child.Join();
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        private readonly List<KeyValuePair<PropertyInfo, string>> _bindings = new List<KeyValuePair<PropertyInfo, string>>();
        private double _width = double.NaN;
        private double _height = double.NaN;
        private object _dataContext;
        private object _bindingSource;

        public string Name { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public DependencyObject Parent { get { return this.VisualParent; } }

        public double Width
        {
            get { return this._width; }
            set
            {
                this._width = value;
                // SizeChanged fires at once on every set of Width or Height, even when the value
                // is the same; Silverlight raises it after a layout pass, and only when the
                // rendered size changes.
                this.SizeChanged?.Invoke(this, new SizeChangedEventArgs());
            }
        }

        public double Height
        {
            get { return this._height; }
            set
            {
                this._height = value;
                this.SizeChanged?.Invoke(this, new SizeChangedEventArgs());
            }
        }

        /// <summary>
        /// With no layout, ActualWidth and ActualHeight just mirror Width and Height, or give 0
        /// while these are unset (NaN); in Silverlight they are the size the layout pass produced.
        /// </summary>
        public double ActualWidth { get { return double.IsNaN(this._width) ? 0 : this._width; } }

        public double ActualHeight { get { return double.IsNaN(this._height) ? 0 : this._height; } }

        /// <summary>Inherited from the parent unless set here.</summary>
        public object DataContext
        {
            get { return this._dataContext ?? (this.Parent as FrameworkElement)?.DataContext; }
            set
            {
                this._dataContext = value;
                this.RefreshDataContext();
            }
        }

        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;

        public object FindName(string name)
        {
            return this.Name == name
                ? this
                : this.VisualChildren.OfType<FrameworkElement>().Select(child => child.FindName(name)).FirstOrDefault(found => found != null);
        }

        public virtual void OnApplyTemplate()
        {
        }

        /// <summary>
        /// The body is empty because there is no layout to run; in Silverlight this forces a
        /// synchronous measure and arrange.
        /// </summary>
        public void UpdateLayout()
        {
        }

        internal void RaiseLoaded()
        {
            this.Loaded?.Invoke(this, new RoutedEventArgs());
        }

        internal void SetBinding(PropertyInfo property, string path)
        {
            this._bindings.Add(new KeyValuePair<PropertyInfo, string>(property, path));
            this.UpdateBindings();
        }

        internal void RefreshDataContext()
        {
            this.UpdateBindings();
            foreach (var child in this.VisualChildren.OfType<FrameworkElement>().Where(child => child._dataContext == null).ToList())
            {
                child.RefreshDataContext();
            }
        }

        /// <summary>One-way bindings: each path is read from the DataContext, again when it raises PropertyChanged.</summary>
        private void UpdateBindings()
        {
            if (this._bindings.Count == 0)
            {
                return;
            }
            var source = this.DataContext;
            if (source != this._bindingSource)
            {
                var old = this._bindingSource as INotifyPropertyChanged;
                if (old != null)
                {
                    old.PropertyChanged -= this.HandleSourcePropertyChanged;
                }
                var notifying = source as INotifyPropertyChanged;
                if (notifying != null)
                {
                    notifying.PropertyChanged += this.HandleSourcePropertyChanged;
                }
                this._bindingSource = source;
            }
            foreach (var binding in this._bindings)
            {
                var property = source == null ? null : source.GetType().GetProperty(binding.Value);
                binding.Key.SetValue(this, property == null ? null : property.GetValue(source));
            }
        }

        private void HandleSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateBindings();
        }
    }

    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Content;
        internal object Component;

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Create(this.Content, this.Component);
        }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString()
        {
            return this.X + "," + this.Y;
        }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height) : this()
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public override string ToString()
        {
            return this.X + "," + this.Y + "," + this.Width + "," + this.Height;
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this()
        {
            this.Left = this.Top = this.Right = this.Bottom = uniformLength;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            this.ExceptionObject = ex;
            this.Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>False unless set: only a designer sets it.</summary>
        public static bool IsInDesignTool { get; set; }
    }
}
