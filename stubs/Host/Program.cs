// Stand-in for the Silverlight plug-in in a browser page (the host runner): loads an app package,
// starts its Application, runs the UI dispatcher and takes commands from standard input:
// show, click TEXT [N], wait MS, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Silverlight
{
    public static class Host
    {
        public static void Main(string[] args)
        {
            var application = Start(args[0]);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (words.Count == 0)
                {
                    continue;
                }
                if (words[0] == "show")
                {
                    Console.Write(Show(application.RootVisual));
                }
                else if (words[0] == "wait")
                {
                    Dispatcher.Run(int.Parse(words[1]));
                }
                else if (words[0] == "click")
                {
                    int number;
                    var numbered = words.Count > 2 && int.TryParse(words.Last(), out number);
                    Click(application.RootVisual, string.Join(" ", words.Skip(1).Take(words.Count - (numbered ? 2 : 1))), numbered ? int.Parse(words.Last()) : 1);
                }
                Dispatcher.Run(0);
            }
            application.RaiseExit();
        }

        /// <summary>Creates the package's Application, tells it where the package is, and raises Startup.</summary>
        public static Application Start(string package)
        {
            var path = Path.GetFullPath(package);
            var type = Assembly.LoadFrom(path).GetTypes().First(t => t.IsSubclassOf(typeof(Application)));
            var application = (Application)Activator.CreateInstance(type);
            application.Host.Source = new Uri(path);
            application.RaiseStartup();
            Dispatcher.Run(0);
            return application;
        }

        /// <summary>The visual tree, one element a line: type, x:Name and the text it shows.</summary>
        public static string Show(UIElement element, string indent = "")
        {
            var named = element as FrameworkElement;
            var text = (element as TextBlock)?.Text ?? (element as ContentControl)?.Content as string;
            return indent + element.GetType().Name
                + (named?.Name != null ? " #" + named.Name : "")
                + (text != null ? " \"" + text + "\"" : "") + Environment.NewLine
                + string.Concat(Children(element).Select(child => Show(child, indent + "  ")));
        }

        /// <summary>Clicks the number-th (from 1) button under the root that shows the text.</summary>
        public static Button Click(UIElement root, string text, int number)
        {
            var button = Descendants(root).OfType<Button>().Where(b => b.Content as string == text).ElementAt(number - 1);
            button.RaiseMouseLeftButtonUp();
            return button;
        }

        public static IEnumerable<UIElement> Descendants(UIElement element)
        {
            return new[] { element }.Concat(Children(element).SelectMany(Descendants));
        }

        private static IEnumerable<UIElement> Children(UIElement element)
        {
            return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).Select(i => (UIElement)VisualTreeHelper.GetChild(element, i));
        }
    }
}
