// Stand-in for Silverlight's System.Windows.Browser: the page's script is not run; it is printed.
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        private static readonly HtmlWindow CurrentWindow = new HtmlWindow();

        public static HtmlWindow Window { get { return CurrentWindow; } }
    }

    public class HtmlWindow
    {
        public object Eval(string code)
        {
            Console.WriteLine("page script: " + code);
            return null;
        }
    }
}
