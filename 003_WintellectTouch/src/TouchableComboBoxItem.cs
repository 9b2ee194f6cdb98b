using System.Windows.Controls;
using System.Windows.Input;

namespace Wintellect.Touch
{
    internal class TouchableComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// Not calling base means ComboBoxItem's own left-button-up handling never runs.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Do not allow the mouse gestures to close the drop down
        }
    }
}
