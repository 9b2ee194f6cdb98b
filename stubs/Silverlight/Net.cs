// Stand-in for Silverlight's System.Net.WebClient: a relative address resolves against the app
// package's location, file: addresses are read from disk, and the answer comes on the UI thread.
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace System.Net
{
    public class WebClient
    {
        public event DownloadStringCompletedEventHandler DownloadStringCompleted;

        public void DownloadStringAsync(Uri address)
        {
            var absolute = new Uri(Application.Current.Host.Source, address);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                string result = null;
                Exception error = null;
                try
                {
                    result = File.ReadAllText(absolute.LocalPath);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                this.DownloadStringCompleted?.Invoke(this, new DownloadStringCompletedEventArgs(result, error));
            });
        }
    }

    public delegate void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e);

    public class DownloadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly string _result;

        internal DownloadStringCompletedEventArgs(string result, Exception error) : base(error, false, null)
        {
            this._result = result;
        }

        /// <summary>Throws when the download failed.</summary>
        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return this._result;
            }
        }
    }
}
