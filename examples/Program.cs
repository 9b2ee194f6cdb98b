// The library parts' examples: dotnet run --project examples -- hello | touch | todo
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using HelloSilverlight.Ext;
using HelloSilverlight.Model;
using Jounce.Core.Event;
using Jounce.Core.View;
using Silverlight;
using ToDoList.Model;
using ToDoList.Views;
using Wintellect.Touch;

namespace Examples
{
    /// <summary>
    /// Each demo drives controls through the input calls the Silverlight namespace offers here
    /// (Touch.Report, RaiseMouseLeftButtonUp, Host.Click), runs the dispatcher by hand and prints
    /// what the library parts did in response.
    /// </summary>
    public static class Examples
    {
        /// <summary>
        /// Touch timestamps in milliseconds, shared by every demo in the run. Finger adds 16 before
        /// each report, so the first report carries 16 and each later one 16 more, never going
        /// back.
        /// </summary>
        private static int _time;

        public static void Main(string[] args)
        {
            // With no arguments FirstOrDefault gives null, which falls to the usage line.
            // Arguments after the first are ignored.
            switch (args.FirstOrDefault())
            {
                case "hello": Hello(); break;
                // The four touch demos run in this order in one process. Each makes its own
                // Application and root visual but they share _time.
                case "touch": Resize(); Gestures(); Scroll(); Combo(); break;
                case "todo": ToDo(); break;
                default: Console.WriteLine("usage: hello | touch | todo"); break;
            }
        }

        /// <summary>A finger goes down, moves or comes up 16 ms after the last, then the dispatcher runs.</summary>
        public static void Finger(UIElement element, TouchAction action, int id, double x, double y)
        {
            // `_time += 16` yields the new value, so the timestamp already includes this step.
            // Run(0) then lets whatever the report queued on the dispatcher run before the
            // caller's next step, without waiting, just as Host.Main does after each command.
            Touch.Report(element, action, id, new Point(x, y), _time += 16);
            Dispatcher.Run(0);
        }

        /// <summary>One finger from (x, y), moved by (dx, dy) in four steps, then lifted.</summary>
        public static void Drag(UIElement element, double x, double y, double dx, double dy)
        {
            Finger(element, TouchAction.Down, 1, x, y);
            // With dx 80 the four moves land at x+20, x+40, x+60 and x+80, and the lift repeats
            // the last point. With dx and dy both 0, all six reports sit on one spot, which is how
            // Gestures makes its taps.
            for (var step = 1; step <= 4; step++)
            {
                Finger(element, TouchAction.Move, 1, x + dx * step / 4, y + dy * step / 4);
            }
            Finger(element, TouchAction.Up, 1, x + dx, y + dy);
        }

        /// <summary>Two fingers about (x, y), spread from one distance apart to another, then lifted.</summary>
        public static void Pinch(UIElement element, double x, double y, double from, double to)
        {
            // Fingers 1 and 2 sit from/2 either side of x on the same y, so their distance goes
            // from `from` to `to`. For example, 50 to 100 is Resize's x2 pinch and 100 to 20 its
            // x1/5. Between the two moves the distance is briefly halfway, 75 in the first case.
            Finger(element, TouchAction.Down, 1, x - from / 2, y);
            Finger(element, TouchAction.Down, 2, x + from / 2, y);
            Finger(element, TouchAction.Move, 1, x - to / 2, y);
            Finger(element, TouchAction.Move, 2, x + to / 2, y);
            Finger(element, TouchAction.Up, 1, x - to / 2, y);
            Finger(element, TouchAction.Up, 2, x + to / 2, y);
        }

        /// <summary>A DescriptionSetter puts the client text into WelcomeContainer.</summary>
        private static void Hello()
        {
            // The container is given a text of its own first, so the before and after lines show
            // whether it was replaced. The handler prints each property change on the way.
            var container = new WelcomeContainer { Description = "(the container's own text)" };
            container.PropertyChanged += (sender, e) => Console.WriteLine("PropertyChanged: " + e.PropertyName);
            Console.WriteLine("Description before: " + container.Description);
            // The setter is built and not kept, so only what its construction does can show in the
            // line after.
            new DescriptionSetter();
            Console.WriteLine("Description after: " + container.Description);
        }

        /// <summary>Puts the element in its parent, gives it an ElementResizingBehavior and shows the parent.</summary>
        public static ElementResizingBehavior Frame(Border photo, Grid frame)
        {
            // The photo goes into the frame before the behavior is attached. The behavior is
            // returned so that callers can switch its limits on and off later.
            frame.Children.Add(photo);
            var resizing = new ElementResizingBehavior();
            Interaction.GetBehaviors(photo).Add(resizing);
            new Application().RootVisual = frame;
            Dispatcher.Run(0);
            return resizing;
        }

        /// <summary>Pinch and pan an element inside its parent.</summary>
        private static void Resize()
        {
            var photo = new Border { Width = 300, Height = 200 };
            var frame = new Grid { Width = 300, Height = 200 };
            var resizing = Frame(photo, frame);
            Action<string> print = step =>
            {
                // Read at every step, so this cast needs the photo's RenderTransform to be a
                // CompositeTransform by then.
                var transform = (CompositeTransform)photo.RenderTransform;
                var clip = frame.Clip as RectangleGeometry;
                // Adding 0 turns a rounded -0 into +0, so a translation that rounds to zero prints
                // as 0 rather than -0. A frame with no RectangleGeometry clip prints "none".
                Console.WriteLine("{0}: scale {1},{2} translate {3},{4} clip {5}", step, transform.ScaleX, transform.ScaleY,
                    Math.Round(transform.TranslateX, 1) + 0, Math.Round(transform.TranslateY, 1) + 0, clip == null ? "none" : clip.Rect.ToString());
            };
            print("start");
            // Both photo and frame are 300 x 200; the pinch is about their centre, 150,100.
            Pinch(photo, 150, 100, 50, 100);
            print("pinch out x2");
            Drag(photo, 150, 100, -60, -40);
            // The extra 1500 ms after the lift gives inertia time to play out before the print.
            Dispatcher.Run(1500);
            print("pan up-left, with inertia, held within the parent");
            // A 200,200 drag pushes the photo's top-left corner well past the frame's. The print
            // shows where the bounds limit stops it.
            Drag(photo, 150, 100, 200, 200);
            Dispatcher.Run(1500);
            print("pan past the top-left edge");
            // A 100 to 20 pinch asks for 1/5 of the current scale. With the minimum-scale limit
            // still on, the label expects scale 1.
            Pinch(photo, 150, 100, 100, 20);
            print("pinch in x1/5, held at scale 1");
            // Only the frame changes here, so this print shows whether the clip and translation
            // follow the parent's new width without any touch.
            frame.Width = 400;
            print("parent resized to 400 wide");
            resizing.LimitMinimumScaleToOriginalSize = false;
            Pinch(photo, 150, 100, 100, 50);
            print("minimum scale off, pinch in x1/2");
            // No input follows switching the limit back on, so this print shows what the setter
            // alone does to a photo left at scale 1/2.
            resizing.LimitMinimumScaleToOriginalSize = true;
            print("minimum scale on again");
            resizing.LimitTranslationToParentBounds = false;
            Drag(photo, 150, 100, -30, 0);
            Dispatcher.Run(1500);
            print("bounds off, pan left, with inertia");
            resizing.LimitTranslationToParentBounds = true;
            print("bounds on again");
            resizing.ClipToParent = false;
            print("clip off");
            resizing.ClipToParent = true;
            print("clip on");
            // Once detached, the next drag shows whether the transform still moves. No extra
            // dispatcher time is given for inertia.
            Interaction.GetBehaviors(photo).Remove(resizing);
            Drag(photo, 150, 100, -100, -100);
            print("detached, pan");
        }

        /// <summary>Shows the element and hands each event of a GestureListener on it, by name, to the handler.</summary>
        public static GestureListener Listen(UIElement pad, Action<string, GestureEventArgs> handle)
        {
            new Application().RootVisual = pad;
            var listener = new GestureListener();
            // The cast throws InvalidCastException for a pad that is not a FrameworkElement.
            listener.SetListenedElement((FrameworkElement)pad);
            listener.GestureBegin += (sender, e) => handle("GestureBegin", e);
            listener.GestureCompleted += (sender, e) => handle("GestureCompleted", e);
            listener.Tap += (sender, e) => handle("Tap", e);
            listener.DoubleTap += (sender, e) => handle("DoubleTap", e);
            listener.Hold += (sender, e) => handle("Hold", e);
            // Drag names carry their direction and changes, so each printed line shows the values
            // GestureAction computed.
            listener.DragStarted += (sender, e) => handle("DragStarted " + e.Direction, e);
            listener.DragDelta += (sender, e) => handle("DragDelta " + e.HorizontalChange + "," + e.VerticalChange, e);
            listener.DragCompleted += (sender, e) => handle("DragCompleted " + e.HorizontalChange + "," + e.VerticalChange + " " + e.Direction, e);
            return listener;
        }

        /// <summary>Tap, double tap, hold and drag on an element with a GestureListener.</summary>
        private static void Gestures()
        {
            // TranslateX 100 and TranslateY 50 put the pad's corner at 100,50. A touch at 150,100
            // should therefore print as 50,50 in the pad's own coordinates (150-100, 100-50).
            var pad = new Border { Width = 200, Height = 200, RenderTransform = new CompositeTransform { TranslateX = 100, TranslateY = 50 } };
            var listener = Listen(pad, (name, e) => Console.WriteLine("  " + name + " at " + e.GetPosition(pad)));
            Console.WriteLine("tap at 150,100 (the element sits at 100,50):");
            Drag(pad, 150, 100, 0, 0);
            // 500 ms outlasts GestureAction's 400 ms DoubleTapTime, so the pending tap ends its
            // action. The next two taps then start a fresh pair instead of pairing with this one.
            Dispatcher.Run(500);
            Console.WriteLine("double tap:");
            Drag(pad, 150, 100, 0, 0);
            // The second tap starts right after the first, well within DoubleTapTime, 2,1 away
            // from it, so GestureAction raises DoubleTap instead of Tap for it.
            Drag(pad, 152, 101, 0, 0);
            Console.WriteLine("hold:");
            Finger(pad, TouchAction.Down, 1, 150, 100);
            // 1100 ms passes the 1000 ms HoldTime while the finger is down, so Hold fires. The
            // lift then gives no Tap, since GestureAction counts a held touch as not still.
            Dispatcher.Run(1100);
            Finger(pad, TouchAction.Up, 1, 150, 100);
            Console.WriteLine("drag by 80,20:");
            // |80| > |20|, so once the move passes the threshold GestureAction fixes the direction
            // as Horizontal for the whole drag.
            Drag(pad, 150, 100, 80, 20);
            // Only the named exception type is caught in each try. If the call throws nothing,
            // nothing is printed; any other exception ends the run.
            try
            {
                listener.SetListenedElement(null);
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("SetListenedElement(null): " + e.GetType().Name);
            }
            try
            {
                listener.SetListenedElement(new Border());
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine("second SetListenedElement: " + e.GetType().Name);
            }
        }

        /// <summary>Shows, with touch scrolling, a ListBox of 20 items 20 high and a ScrollViewer over a 500 x 400 panel, each 200 x 100.</summary>
        public static ScrollViewer ScrollTargets(out ListBox list, out ScrollViewer viewer)
        {
            list = new ListBox { Width = 200, Height = 100 };
            // TextBlocks are UIElements, so ItemsControl uses each as its own container. ListBox's
            // VirtualizingStackPanel is vertical by default, so ScrollViewer counts vertically in
            // items: an extent of 20 and, if each item is 20 high in the 100-high list, a viewport
            // of 5, leaving 15 to scroll. Across, 300-wide items in 200 leave 100 pixels.
            list.ItemsSource = Enumerable.Range(0, 20).Select(i => new TextBlock { Text = "item " + i, Width = 300, Height = 20 }).ToList();
            // A Grid is not a StackPanel, so this viewer measures its content in pixels: 500 x 400
            // in 200 x 100 leaves 300 to scroll each way.
            viewer = new ScrollViewer { Width = 200, Height = 100, Content = new Grid { Width = 500, Height = 400 } };
            var root = new StackPanel();
            root.Children.Add(list);
            root.Children.Add(viewer);
            Interaction.GetBehaviors(list).Add(new ListBoxTouchScrollBehavior());
            Interaction.GetBehaviors(viewer).Add(new ScrollViewerTouchScrollBehavior());
            new Application().RootVisual = root;
            Dispatcher.Run(0);
            // The ListBox's own viewer is the part ItemsControl names "ScrollViewer". The behavior
            // is attached to the ListBox, but the offsets live on that inner viewer.
            return (ScrollViewer)list.FindName("ScrollViewer");
        }

        /// <summary>Drag a ListBox (in items) and a ScrollViewer over a plain panel (in pixels).</summary>
        private static void Scroll()
        {
            ListBox list;
            ScrollViewer viewer;
            var listViewer = ScrollTargets(out list, out viewer);
            // Item1 is the control the finger touches and Item2 the viewer whose offsets are read.
            // They differ only for the ListBox.
            foreach (var target in new[] { Tuple.Create((Control)list, listViewer, "ListBox (items)"), Tuple.Create((Control)viewer, viewer, "ScrollViewer (pixels)") })
            {
                // Offsets carry over from drag to drag because nothing resets them. The 400 drags
                // ask for more than either viewer can scroll, and ScrollToVerticalOffset and
                // ScrollToHorizontalOffset clamp to between 0 and the scrollable size.
                foreach (var move in new[] { new Point(0, -60), new Point(0, -400), new Point(0, 30), new Point(-60, 0), new Point(-400, 0) })
                {
                    Drag(target.Item1, 100, 50, move.X, move.Y);
                    Console.WriteLine("{0} dragged by {1}: offsets {2},{3}", target.Item3, move, target.Item2.HorizontalOffset, target.Item2.VerticalOffset);
                }
            }
        }

        /// <summary>A TouchableComboBox's drop-down scrolls by touch and stays open on mouse-up.</summary>
        private static void Combo()
        {
            var combo = new TouchableComboBox { Width = 200, Height = 100, ItemsSource = new[] { "red", "green", "blue" } };
            new Application().RootVisual = combo;
            Dispatcher.Run(0);
            var dropDown = (ScrollViewer)combo.FindName("ScrollViewer");
            Console.WriteLine("drop-down touch scrolling: " + Interaction.GetBehaviors(dropDown).OfType<ScrollViewerTouchScrollBehavior>().Any());
            combo.IsDropDownOpen = true;
            // The strings are not elements, so each gets a ComboBoxItem whose DataContext is the
            // string. The second found, depth first, holds "green". The base ComboBoxItem sets
            // SelectedItem and closes the drop-down; the line after shows what TouchableComboBox
            // does instead.
            Host.Descendants(combo).OfType<ComboBoxItem>().ElementAt(1).RaiseMouseLeftButtonUp();
            Console.WriteLine("mouse up on \"green\": open {0}, selected {1}", combo.IsDropDownOpen, combo.SelectedItem ?? "nothing");
            // Setting SelectedItem directly raises SelectionChanged when the value differs, so
            // this shows the open state after a selection made without the mouse.
            combo.SelectedItem = "blue";
            Console.WriteLine("\"blue\" selected: open {0}", combo.IsDropDownOpen);
        }

        /// <summary>Jounce's part: composes AdminView with MEF and shows it.</summary>
        public static AdminView ComposeAdminView(out IEventAggregator eventAggregator)
        {
            // One container over both assemblies lets AdminView's imports be met from Jounce's
            // exports as well as from its own assembly.
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(AdminView).Assembly), new AssemblyCatalog(typeof(IEventAggregator).Assembly)));
            // The view is fetched under the contract name "AdminView" as a UserControl. MEF throws
            // if not exactly one such export exists.
            var view = (AdminView)container.GetExportedValue<UserControl>("AdminView");
            new Application().RootVisual = view;
            Dispatcher.Run(0);
            // This is taken from the same container, so for a shared export the subscriber below
            // sees what the view's parts publish.
            eventAggregator = container.GetExportedValue<IEventAggregator>();
            return view;
        }

        /// <summary>Save and Cancel on AdminView.</summary>
        private static void ToDo()
        {
            IEventAggregator eventAggregator;
            var view = ComposeAdminView(out eventAggregator);
            Console.Write(Host.Show(view));
            eventAggregator.Subscribe<ViewNavigationArgs>(args => Console.WriteLine("  navigation to " + args.ViewType));
            // The context is reached through the view's DomainDataSource named TaskSource, so the
            // task added below is the one Save and Cancel act on.
            var context = (TaskContext)((DomainDataSource)view.FindName("TaskSource")).DomainContext;
            context.Tasks.Add(new ToDoTask { Title = "Water the plants" });
            // HasChanges is true while any added or edited entity awaits submission. Entities
            // counts what the in-process server has accepted.
            Action<string> print = step => Console.WriteLine("{0}: pending {1}, server holds {2} task(s)", step, context.HasChanges, context.DomainClient.Entities.Count);
            print("task added");
            Console.WriteLine("click Cancel");
            // Host.Click does not run the dispatcher, so this print shows the state right after
            // Cancel's handler returns.
            Host.Click(view, "Cancel", 1);
            print("after Cancel");
            Console.WriteLine("click Save");
            var save = Host.Click(view, "Save", 1);
            // SubmitChanges answers through Dispatcher.BeginInvoke, so until Run below the server
            // still holds 0 tasks. This line shows Save's state while the submit is in flight.
            Console.WriteLine("Save enabled: " + save.IsEnabled);
            Dispatcher.Run(0);
            print("server answered");
            Console.WriteLine("Save enabled: " + save.IsEnabled);
            Console.WriteLine("click Save with nothing pending");
            // With HasChanges false, this click shows what Save does with nothing to submit.
            Host.Click(view, "Save", 1);
        }
    }
}
