// Stand-in for Silverlight's System.Windows.Controls: the controls the parts and their .xaml use.
// A control's template is its default parts, built in code.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal,
    }

    public class Control : FrameworkElement
    {
        private bool _isTemplateApplied;

        public Control()
        {
            this.IsEnabled = true;
        }

        /// <summary>
        /// A plain flag here, so disabling a parent leaves its children enabled, whereas
        /// Silverlight's IsEnabled also goes false under a disabled parent.
        /// </summary>
        public bool IsEnabled { get; set; }

        public bool ApplyTemplate()
        {
            if (this._isTemplateApplied)
            {
                return false;
            }
            this._isTemplateApplied = true;
            this.OnApplyTemplate();
            return true;
        }

        /// <summary>Input API of the stand-in: the left mouse button comes up over this control.</summary>
        public void RaiseMouseLeftButtonUp()
        {
            System.Windows.Threading.Dispatcher.Guard(() => this.OnMouseLeftButtonUp(new MouseButtonEventArgs()));
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            return this.FindName(childName) as DependencyObject;
        }

        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }
    }

    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return this._content; }
            set
            {
                this.RemoveVisual(this._content as UIElement);
                this._content = value;
                // Only UIElement content joins the visual tree here. Silverlight's
                // ContentPresenter would show a string in a TextBlock.
                this.AddVisual(value as UIElement);
            }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// A bare mouse-up raises Click here, whereas Silverlight's Button clicks only if it was
        /// pressed first.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (this.IsEnabled && this.Click != null)
            {
                this.Click(this, new RoutedEventArgs());
            }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Border : FrameworkElement
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return this._child; }
            set
            {
                this.RemoveVisual(this._child);
                this._child = value;
                this.AddVisual(value);
            }
        }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        public Brush Background { get; set; }
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement _owner;

        internal UIElementCollection(UIElement owner)
        {
            this._owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            this._owner.AddVisual(item);
        }

        protected override void RemoveItem(int index)
        {
            this._owner.RemoveVisual(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                this._owner.RemoveVisual(item);
            }
            base.ClearItems();
        }
    }

    public class Grid : Panel
    {
        private static readonly DependencyProperty RowProperty = DependencyProperty.Register("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public Grid()
        {
            this.RowDefinitions = new List<RowDefinition>();
        }

        public List<RowDefinition> RowDefinitions { get; private set; }

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }
    }

    public class RowDefinition
    {
        /// <summary>As written: "Auto", "*" or pixels; nothing lays the rows out.</summary>
        public string Height { get; set; }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class VirtualizingStackPanel : StackPanel
    {
    }

    /// <summary>Its items panel lies directly under it, or under a "ScrollViewer" part that takes the control's size.</summary>
    public class ItemsControl : Control
    {
        private readonly Panel _itemsHost;
        private IEnumerable _itemsSource;

        public ItemsControl() : this(new StackPanel(), false)
        {
        }

        internal ItemsControl(Panel itemsHost, bool scrolls)
        {
            this._itemsHost = itemsHost;
            if (!scrolls)
            {
                this.AddVisual(itemsHost);
                return;
            }
            var scrollViewer = new ScrollViewer { Name = "ScrollViewer", Content = itemsHost };
            this.AddVisual(scrollViewer);
            this.SizeChanged += (sender, e) =>
            {
                scrollViewer.Width = this.Width;
                scrollViewer.Height = this.Height;
            };
        }

        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return this._itemsSource; }
            set
            {
                if (value == this._itemsSource)
                {
                    return;
                }
                var old = this._itemsSource as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= this.HandleItemsChanged;
                }
                var notifying = value as INotifyCollectionChanged;
                if (notifying != null)
                {
                    notifying.CollectionChanged += this.HandleItemsChanged;
                }
                this._itemsSource = value;
                this.GenerateContainers();
            }
        }

        protected virtual DependencyObject GetContainerForItemOverride()
        {
            return new ContentControl();
        }

        private void HandleItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.GenerateContainers();
        }

        /// <summary>An element is its own container; other items get one, holding the item template's content or the item.</summary>
        private void GenerateContainers()
        {
            this._itemsHost.Children.Clear();
            foreach (var item in this._itemsSource ?? new object[0])
            {
                var container = item as UIElement;
                if (container == null)
                {
                    var contentControl = (ContentControl)this.GetContainerForItemOverride();
                    contentControl.DataContext = item;
                    contentControl.Content = this.ItemTemplate != null ? this.ItemTemplate.LoadContent() : item;
                    container = contentControl;
                }
                this._itemsHost.Children.Add(container);
            }
        }
    }

    public class ListBox : ItemsControl
    {
        public ListBox() : base(new VirtualizingStackPanel(), true)
        {
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }
    }

    public class ListBoxItem : ContentControl
    {
    }

    public class ComboBox : ItemsControl
    {
        private object _selectedItem;

        public ComboBox() : base(new VirtualizingStackPanel(), true)
        {
        }

        /// <summary>
        /// A plain flag in this stub: setting it opens or closes nothing and raises no
        /// DropDownOpened or DropDownClosed, unlike Silverlight's ComboBox.
        /// </summary>
        public bool IsDropDownOpen { get; set; }

        public object SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                if (Equals(value, this._selectedItem))
                {
                    return;
                }
                this._selectedItem = value;
                this.SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComboBoxItem();
        }
    }

    public class ComboBoxItem : ListBoxItem
    {
        /// <summary>Releasing the mouse over an item selects it and closes the drop-down.</summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            var owner = this.Parent;
            while (!(owner is ComboBox))
            {
                owner = ((FrameworkElement)owner).Parent;
            }
            var comboBox = (ComboBox)owner;
            comboBox.SelectedItem = this.DataContext;
            comboBox.IsDropDownOpen = false;
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ScrollContentPresenter : ContentControl
    {
    }

    /// <summary>
    /// Along a VirtualizingStackPanel's orientation its sizes count items; otherwise they are
    /// pixels: the viewer's own size, and the content's, or a StackPanel's children stacked.
    /// </summary>
    public class ScrollViewer : Control
    {
        private readonly ScrollContentPresenter _presenter = new ScrollContentPresenter();

        public ScrollViewer()
        {
            this.AddVisual(this._presenter);
        }

        public object Content
        {
            get { return this._presenter.Content; }
            set { this._presenter.Content = value; }
        }

        public double VerticalOffset { get; private set; }

        public double HorizontalOffset { get; private set; }

        public double ViewportHeight { get { return this.Viewport(true); } }

        public double ViewportWidth { get { return this.Viewport(false); } }

        public double ScrollableHeight { get { return Math.Max(0, this.Extent(true) - this.ViewportHeight); } }

        public double ScrollableWidth { get { return Math.Max(0, this.Extent(false) - this.ViewportWidth); } }

        public void ScrollToVerticalOffset(double offset)
        {
            this.VerticalOffset = Math.Max(0, Math.Min(offset, this.ScrollableHeight));
        }

        public void ScrollToHorizontalOffset(double offset)
        {
            this.HorizontalOffset = Math.Max(0, Math.Min(offset, this.ScrollableWidth));
        }

        private bool CountsItems(bool vertical)
        {
            var panel = this.Content as VirtualizingStackPanel;
            return panel != null && (panel.Orientation == Orientation.Vertical) == vertical;
        }

        private double Extent(bool vertical)
        {
            var panel = this.Content as StackPanel;
            if (panel == null)
            {
                var content = this.Content as FrameworkElement;
                return content == null ? 0 : vertical ? content.ActualHeight : content.ActualWidth;
            }
            if (this.CountsItems(vertical))
            {
                return panel.Children.Count;
            }
            var sizes = panel.Children.OfType<FrameworkElement>().Select(child => vertical ? child.ActualHeight : child.ActualWidth).ToList();
            return (panel.Orientation == Orientation.Vertical) == vertical ? sizes.Sum() : sizes.DefaultIfEmpty().Max();
        }

        /// <summary>In items: as many as fit at the first item's size.</summary>
        private double Viewport(bool vertical)
        {
            var size = vertical ? this.ActualHeight : this.ActualWidth;
            if (!this.CountsItems(vertical))
            {
                return size;
            }
            var first = ((Panel)this.Content).Children.FirstOrDefault() as FrameworkElement;
            var itemSize = first == null ? 0 : vertical ? first.ActualHeight : first.ActualWidth;
            return itemSize > 0 ? Math.Floor(size / itemSize) : this.Extent(vertical);
        }
    }
}
