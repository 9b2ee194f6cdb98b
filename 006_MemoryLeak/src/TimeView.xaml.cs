/*
 * Once loaded, the view subscribes to TimeProvider and shows each tick's time in TextTimer; its
 * button raises CloseEvent so the owner removes it.
 */
namespace MemoryLeak
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	public partial class TimeView : UserControl
	{
		public TimeView()
		{
			InitializeComponent();
			Loaded += TimeViewLoaded;
		}
		
		private void TimeViewLoaded(object sender, RoutedEventArgs e)
		{
			TimeProvider.TimeEvent += TimeProviderTimeEvent;
		}

		private void TimeProviderTimeEvent(object sender, TimeProvider.TimeProviderEventArgs e)
		{
			TextTimer.Text = e.Time.ToLongTimeString();
		}
		
		private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
		{
			CloseEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Starts with an empty handler, so clicking close works even with no subscriber.
		/// </summary>
		public EventHandler CloseEvent = (e, m) => { };
	}
}
