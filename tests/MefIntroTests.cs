/*
 * Runs the MEFIntro app from its built site folder and reads the shell's element tree. The tests
 * check the welcome text, the items shown by DetailViews, plug-ins named in get.plugins, and error
 * reporting. Start copies the site when a test needs a different get.plugins, captures console
 * output in _printed, and runs the dispatcher before the test reads anything. Items then collects
 * the text of each DetailView's single TextBlock.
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
    public class MefIntroTests
    {
        /// <summary>
        /// This goes four levels up from the test output folder to the MEFIntro project's built
        /// site.
        /// </summary>
        private static readonly string Site = Path.Combine(AppContext.BaseDirectory, "../../../../005_MEFIntro/bin/site");
        private static readonly string[] Numbers = Enumerable.Range(0, 10).Select(i => i.ToString()).ToArray();

        private string _printed;

        /// <summary>
        /// Starts the app from its site, or from a copy whose get.plugins holds the given text (null:
        /// none), keeping what it prints.
        /// </summary>
        private Application Start(string plugins = "")
        {
            var site = Site;
            // The empty string keeps the built site as it is. Any other value, null included,
            // starts from a fresh temporary folder that holds only copies of ClientBin, so
            // get.plugins exists there only if the write below makes it.
            if (plugins != "")
            {
                site = Directory.CreateTempSubdirectory().FullName;
                Directory.CreateDirectory(Path.Combine(site, "ClientBin"));
                foreach (var file in Directory.GetFiles(Path.Combine(Site, "ClientBin")))
                {
                    File.Copy(file, Path.Combine(site, "ClientBin", Path.GetFileName(file)));
                }
                if (plugins != null)
                {
                    File.WriteAllText(Path.Combine(site, "get.plugins"), plugins);
                }
            }
            // The console is swapped for the run and restored in finally. So _printed holds what
            // the app wrote even when Host.Start throws, and later tests print to the real console
            // again.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                var application = Host.Start(Path.Combine(site, "ClientBin", "MEFIntro.dll"));
                // This lets calls the app queued on the dispatcher run before the tree is handed
                // back to the test.
                Dispatcher.Run(100);
                return application;
            }
            finally
            {
                Console.SetOut(console);
                this._printed = printed.ToString();
            }
        }

        private static string[] Items(Application application)
        {
            return Host.Descendants(application.RootVisual).Where(e => e.GetType().Name == "DetailView")
                .Select(view => Host.Descendants(view).OfType<TextBlock>().Single().Text).ToArray();
        }

        [Fact]
        public void TheShellShowsTheWelcomeMessage()
        {
            var application = this.Start();

            Assert.Equal("MainPage", application.RootVisual.GetType().Name);
            Assert.Equal("Welcome to the MEF Intro!", Host.Descendants(application.RootVisual).OfType<TextBlock>().First().Text);
        }

        [Fact]
        public void EachItemIsShownByItsOwnDetailView()
        {
            var application = this.Start();

            // Take(10) checks only the first ten items, so extra items from plug-ins don't matter
            // here; the Distinct count shows that no two views share a view model.
            Assert.Equal(Numbers, Items(application).Take(10));
            var models = Host.Descendants(application.RootVisual).Where(e => e.GetType().Name == "DetailView")
                .Select(view => ((FrameworkElement)view).DataContext).ToList();
            Assert.All(models, model => Assert.Equal("DetailViewModel", model.GetType().Name));
            Assert.Equal(models.Count, models.Distinct().Count());
        }

        [Fact]
        public void ExtensionsNamedInGetPluginsJoinTheItemsAndBlankLinesAreSkipped()
        {
            Assert.Equal(Numbers.Concat(new[] { "This was exported." }), Items(this.Start()));
            // Both the shipped get.plugins and a copy that pads the file name with blank lines
            // give the same eleven items. Each Start overwrites _printed, so only the second
            // start's output is checked to be empty.
            Assert.Equal(Numbers.Concat(new[] { "This was exported." }), Items(this.Start("\n\nMEFIntro.Extension.dll\n\n")));
            Assert.Empty(this._printed);
        }

        [Fact]
        public void AnUnhandledErrorIsReportedToThePageAndTheAppGoesOn()
        {
            // With no get.plugins in the copy, the app prints a page-script error. The ten items
            // and the welcome text still appear.
            var application = this.Start(null);

            Assert.StartsWith("page script: throw new Error(\"Unhandled Error in Silverlight Application ", this._printed);
            Assert.Equal(Numbers, Items(application));
            Assert.Equal("Welcome to the MEF Intro!", Host.Descendants(application.RootVisual).OfType<TextBlock>().First().Text);
        }
    }
}
