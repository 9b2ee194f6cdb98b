/*
 * Shows MainPage at startup; without a debugger attached, marks unhandled exceptions handled and
 * rethrows their message and stack trace as a JavaScript error in the host page.
 */
namespace MemoryLeak
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Browser;

	public partial class App : Application
	{
		public App()
		{
			Startup += Application_Startup;
			Exit += Application_Exit;
			UnhandledException += Application_UnhandledException;

			this.InitializeComponent();
		}
		
		void Application_Startup(object sender, StartupEventArgs e)
		{
			RootVisual = new MainPage();
		}

		void Application_Exit(object sender, EventArgs e)
		{
		}

		void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (!Debugger.IsAttached)
			{
				e.Handled = true;
				// The report is queued on the dispatcher, so it runs after this handler returns.
				Deployment.Current.Dispatcher.BeginInvoke(()=>ReportErrorToDOM(e));
			}
		}
		
		private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
		{
			try
			{
				string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
				// Quotes become single quotes and CRLF a literal \n, so the text fits the quoted
				// script string below.
				errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

				HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
			}
			catch (Exception)
			{
			}
		}
	}
}
