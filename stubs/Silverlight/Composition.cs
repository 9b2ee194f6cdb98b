// Stand-in for Silverlight's additions to MEF (CompositionHost, CompositionInitializer,
// DeploymentCatalog), over the real MEF package.
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Windows;

namespace System.ComponentModel.Composition
{
    public static class CompositionInitializer
    {
        /// <summary>Fills the part's imports from the container given to CompositionHost.Initialize.</summary>
        public static void SatisfyImports(object part)
        {
            CompositionHost.Container.SatisfyImportsOnce(part);
        }
    }
}

namespace System.ComponentModel.Composition.Hosting
{
    public static class CompositionHost
    {
        internal static CompositionContainer Container;

        public static void Initialize(CompositionContainer container)
        {
            Container = container;
        }
    }

    /// <summary>
    /// Without an address it holds the app package's own parts. With one, DownloadAsync loads the
    /// package at that address, relative to the app package, and the change events make the
    /// container recompose.
    /// </summary>
    public class DeploymentCatalog : AggregateCatalog
    {
        private readonly Uri _address;

        public DeploymentCatalog()
        {
            this.Catalogs.Add(new AssemblyCatalog(Application.Current.GetType().Assembly));
        }

        public DeploymentCatalog(string uriRelative)
        {
            this._address = new Uri(uriRelative, UriKind.Relative);
        }

        public void DownloadAsync()
        {
            var package = new Uri(Application.Current.Host.Source, this._address);
            Deployment.Current.Dispatcher.BeginInvoke(() => this.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFrom(package.LocalPath))));
        }
    }
}
