/*
 * Combo box whose template part named ScrollViewer gets a touch-scroll behavior, unless one is
 * already attached. Its drop-down closes whenever the selection changes, and its items are hosted
 * in TouchableComboBoxItem containers.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Wintellect.Touch
{
    public class TouchableComboBox : ComboBox
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var scrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            var behaviors = Interaction.GetBehaviors(scrollViewer);
            var touchScrollBehavior = behaviors.OfType<ScrollViewerTouchScrollBehavior>().FirstOrDefault();
            if (touchScrollBehavior == null)
            {
                touchScrollBehavior = new ScrollViewerTouchScrollBehavior();
                // The behavior is added through the dispatcher rather than immediately.
                scrollViewer.Dispatcher.BeginInvoke(() => 
                {
                    behaviors.Add(touchScrollBehavior);
                });
            }

            // Closing on selection means a tap on an item both picks it and dismisses the list.
            this.SelectionChanged += (object o, SelectionChangedEventArgs e) => 
            {
                if (this.IsDropDownOpen)
                    this.IsDropDownOpen = false;
            };
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TouchableComboBoxItem();
        }
    }
}
