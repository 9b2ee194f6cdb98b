/*
 * Starts the MemoryLeak app and clicks Add twice to get two TimeViews, then reads their TextBlocks
 * across dispatcher runs. Both texts keep changing while the views are shown. After Close removes
 * the first view from the tree, its text keeps changing too.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Silverlight;
using Xunit;

namespace Tests
{
    public class MemoryLeakTests
    {
        private static readonly string Package = Path.Combine(AppContext.BaseDirectory, "../../../../006_MemoryLeak/bin/site/ClientBin/MemoryLeak.dll");

        private static TextBlock[] Timers(UIElement root)
        {
            return Host.Descendants(root).OfType<TextBlock>().ToArray();
        }

        private static UIElement StartWithTwoTimeViews()
        {
            var root = Host.Start(Package).RootVisual;
            Host.Click(root, "Add", 1);
            Host.Click(root, "Add", 1);
            return root;
        }

        [Fact]
        public void EachAddShowsATimeViewThatTicks()
        {
            var root = StartWithTwoTimeViews();
            // The first run lets the timers write a time. The second run, of the same span, must
            // change every text, since the Zip pairs each old and new text by position.
            Dispatcher.Run(1100);
            var times = Timers(root).Select(timer => timer.Text).ToArray();

            Dispatcher.Run(1100);

            Assert.Equal(2, Host.Descendants(root).Count(e => e.GetType().Name == "TimeView"));
            Assert.All(times, time => Assert.False(string.IsNullOrEmpty(time)));
            Assert.All(Timers(root).Zip(times), pair => Assert.NotEqual(pair.Second, pair.First.Text));
        }

        [Fact]
        public void CloseRemovesThatViewWhichStaysSubscribed()
        {
            var root = StartWithTwoTimeViews();
            Dispatcher.Run(0);
            var closed = Timers(root)[0];
            var kept = Timers(root)[1];

            Host.Click(root, "Close", 1);
            Dispatcher.Run(1100);
            var times = new[] { closed.Text, kept.Text };
            Dispatcher.Run(1100);

            // The closed TextBlock is gone from the tree, yet its text still changed between the
            // two runs, so its view still gets ticks after removal.
            Assert.Equal(new[] { kept }, Timers(root));
            Assert.NotEqual(times[1], kept.Text);
            Assert.NotEqual(times[0], closed.Text);
        }
    }
}
