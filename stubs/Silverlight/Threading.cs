// Stand-in for Silverlight's UI dispatcher: one queue plus DispatcherTimers, run by the host
// runner's loop (tests and examples run it too).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Instance = new Dispatcher();
        internal static readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        private static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();

        /// <summary>Queues from any thread; the work runs on the loop.</summary>
        public void BeginInvoke(Action a)
        {
            Queue.Enqueue(a);
        }

        /// <summary>Host API: runs queued work and due timers for the given time, and until the queue is empty.</summary>
        public static void Run(int milliseconds)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (true)
            {
                Action action;
                while (Queue.TryDequeue(out action))
                {
                    Guard(action);
                }
                foreach (var timer in Timers.Where(t => t.Due <= DateTime.UtcNow).ToList())
                {
                    timer.Due = DateTime.UtcNow + timer.Interval;
                    Guard(timer.RaiseTick);
                }
                if (Queue.IsEmpty && DateTime.UtcNow >= end)
                {
                    return;
                }
                Thread.Sleep(Queue.IsEmpty ? 1 : 0);
            }
        }

        /// <summary>As in Silverlight, an exception goes to Application.UnhandledException and is rethrown unless a handler marks it handled.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (Application.Current == null || !Application.Current.Handle(exception))
                {
                    throw;
                }
            }
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Due;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get { return Dispatcher.Timers.Contains(this); } }

        public event EventHandler Tick;

        public void Start()
        {
            this.Due = DateTime.UtcNow + this.Interval;
            if (!this.IsEnabled)
            {
                Dispatcher.Timers.Add(this);
            }
        }

        public void Stop()
        {
            Dispatcher.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            this.Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
