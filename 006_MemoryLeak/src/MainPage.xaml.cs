/*
 * Each button click adds a new TimeView to MainPanel, and that view is removed when it raises
 * CloseEvent.
 */
namespace MemoryLeak
{
	using System.Windows;
	using System.Windows.Controls;

	public partial class MainPage : UserControl
	{
		public MainPage()
		{
			InitializeComponent();
		}

		private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
		{
			TimeView timeView = new TimeView();
			MainPanel.Children.Add(timeView);
			timeView.CloseEvent += _OnClose;
		}

		private void _OnClose(object sender, System.EventArgs e)
		{
			// sender is the closing TimeView, which raises CloseEvent with itself.
			MainPanel.Children.Remove(sender as UIElement);
		}
	}
}
