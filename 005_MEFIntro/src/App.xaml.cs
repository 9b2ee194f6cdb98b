/*
 * At startup, builds a MEF container from the application's own package plus extra packages named
 * in a downloaded plugin list, and publishes "Item" strings into it. The container is then
 * registered globally so that imports on this object, including the "Shell" root control, can be
 * satisfied. The plugin list arrives asynchronously, so its catalogs join the aggregate catalog
 * only after the container already exists. Unhandled errors are passed to the browser as a script
 * error when no debugger is attached.
 */
using System;
using System.Net;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

namespace MEFIntro
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            this.InitializeComponent();
        }
        [System.ComponentModel.Composition.Import("Shell")]
        public UserControl RootVisualControl { get; set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            AggregateCatalog catalog = new AggregateCatalog(new DeploymentCatalog());
            WebClient client = new WebClient();
           
                // Each non-empty line of the response is taken as a package URI, so
                // "a.xap\r\nb.xap\r\n" yields two catalogs.
                client.DownloadStringCompleted += (o, args) =>
                {
                    string[]
                        extensions = args.Result.Split(new string[] { Environment.NewLine },
                                     StringSplitOptions.RemoveEmptyEntries);
                    foreach (DeploymentCatalog deployment in extensions.Select(extension => new DeploymentCatalog(extension)))
                    {
                        catalog.Catalogs.Add(deployment);
                        // Its parts reach the container only once this download completes.
                        deployment.DownloadAsync();
                    }
                };
               client.DownloadStringAsync(new Uri("../get.plugins", UriKind.Relative));


            CompositionContainer container = new CompositionContainer(catalog);
            // Registering the container lets CompositionInitializer.SatisfyImports, here and in
            // DetailView, compose against it.
            CompositionHost.Initialize(container);
                
            // Publishes "0" through "4" before the shell is composed, so the main view model's
            // Items import sees them.
            for (int i = 0; i < 5; i++)
            {
                container.ComposeExportedValue("Item", i.ToString());
            }

            // This creates MainPage and its view model, so the root visual must be assigned only
            // after this call.
            System.ComponentModel.Composition.CompositionInitializer.SatisfyImports(this);

            this.RootVisual = this.RootVisualControl;

            // Adds "5" through "9" after composition; the recomposable Items import picks them up.
            var batch = new CompositionBatch();
            for (int i = 5; i < 10; i++)
            {
                batch.AddExportedValue("Item", i.ToString());
            }
            container.Compose(batch);
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
			// With a debugger attached, the error stays unhandled so the debugger can break on it.
			if (!System.Diagnostics.Debugger.IsAttached)
			{
				e.Handled = true;
				Deployment.Current.Dispatcher.BeginInvoke(delegate { this.ReportErrorToDOM(e); });
			}
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Quotes and CRLF are rewritten so that the text fits inside the JavaScript string
                // literal below.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                System.Windows.Browser.HtmlPage.Window
                    .Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
			}
			catch (Exception)
			{
			}
        }
	}
}
