/*
 * A DispatcherTimer, started when the class is first used, raises the static TimeEvent with the
 * current time about once a second.
 */
namespace MemoryLeak
{
	using System;
	using System.Windows.Threading;

	public static class TimeProvider
	{
		public class TimeProviderEventArgs : EventArgs
		{
			public DateTime Time { get; set; }
		}

		/// <summary>
		/// The empty default handler keeps TimeEvent non-null, so it is invoked without a null
		/// check.
		/// </summary>
		public static event EventHandler<TimeProviderEventArgs> TimeEvent = (e, m) => { };

		public static void OnTimeEvent(TimeProviderEventArgs e)
		{
			TimeEvent(new object(), e);
		}

		private static readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.0f) };

		static TimeProvider()
		{
			Timer.Tick += (timer, eventArgs) => OnTimeEvent(new TimeProviderEventArgs {Time = DateTime.Now});
			Timer.Start();
		}
	}
}
