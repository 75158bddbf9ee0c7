// The phone's part for DragonFive, with the stand-in of stubs/WindowsPhone: it launches the app as
// the phone does, is its screen (the page, then each open popup and the app bar's menu, one
// numbered line an element) and its touch, reading lines from standard input:
//   N        taps element N          N X Y     taps element N at its point (X, Y)
//   N = text types text into TextBox N      back      the Back key
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using DragonFive;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Example
{
    public static class Program
    {
        private const string Usage = "? a number from the screen, 'N X Y', 'N = text' or 'back'";

        /// <summary>
        /// Returns 0 when input ends or Back is pressed on the first page, after raising Closing,
        /// and 1 when an exception the app left unhandled ends it; each pass drains the UI queue,
        /// shows the screen, reads a line and runs it.
        /// </summary>
        public static int Main()
        {
            App app = Launch();
            // The queue must run before Show: Launch only queues the start page, so the frame has
            // no page until the queue runs, and navigations or Back queued by an input take effect
            // here; an exception from a queued action also reaches the app through Run.
            while (Run(app, app.RootFrame.Dispatcher.ProcessQueue))
            {
                List<object> screen = Show(app);
                Console.Write("> ");
                string line = Console.ReadLine();
                // ReadLine gives null at the end of input; handling Back without a back stack here
                // means Input only calls GoBack when there is a page to return to.
                if (line == null || (line.Trim() == "back" && !app.RootFrame.CanGoBack))
                {
                    PhoneApplicationService.Current.RaiseClosing();
                    return 0;
                }
                if (!Run(app, () => Input(app, screen, line.Trim())))
                {
                    break;
                }
            }
            return 1;
        }

        /// <summary>
        /// Creates the app, raises Launching and navigates to the manifest's DefaultTask page.
        /// </summary>
        public static App Launch()
        {
            App app = new App();
            // Launching is raised before the start page is queued, and the page is built only in
            // Main's first ProcessQueue.
            PhoneApplicationService.Current.RaiseLaunching();
            XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            // First throws when no DefaultTask element exists; a NavigationPage of "Page.xaml"
            // becomes the relative URI "/Page.xaml".
            string start = manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            app.RootFrame.Navigate(new Uri("/" + start, UriKind.Relative));
            return app;
        }

        // An exception that escapes a handler goes to the app; unhandled, it ends the app.
        private static bool Run(App app, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                if (app.RaiseUnhandledException(e))
                {
                    return true;
                }
                Console.WriteLine("The app ended: " + e.Message);
                return false;
            }
        }

        private static void Input(App app, List<object> screen, string line)
        {
            // At most three words, so text after "=" keeps its spaces: "4 = two words" gives "4",
            // "=" and "two words".
            string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            int n;
            // x and y stay 0 unless both parse, so a bare "N" taps at (0, 0).
            double x = 0, y = 0;
            if (line == "back")
            {
                app.RootFrame.GoBack();
            }
            else if (words.Length == 0 || !int.TryParse(words[0], out n) || n < 1 || n > screen.Count)
            {
                // N is a 1-based position in the list Show built; 0 or a number past its end only
                // prints the usage.
                Console.WriteLine(Usage);
            }
            else if (words.Length == 3 && words[1] == "=" && screen[n - 1] is TextBox)
            {
                (screen[n - 1] as TextBox).Text = words[2];
            }
            else if (screen[n - 1] is ApplicationBarMenuItem)
            {
                (screen[n - 1] as ApplicationBarMenuItem).Tap();
            }
            else if (words.Length == 1 || (words.Length == 3 && double.TryParse(words[1], out x) && double.TryParse(words[2], out y)))
            {
                (screen[n - 1] as UIElement).Tap(new Point(x, y));
            }
            else
            {
                // Reached for two words such as "3 5", for a point that does not parse, or for "N
                // = text" on an element that is neither a TextBox nor a menu item; a menu item
                // ignores any words after N.
                Console.WriteLine(Usage);
            }
        }

        /// <summary>
        /// Numbers are list positions plus one, in print order: the page's tree, then each open
        /// popup's tree in opening order, then the menu items, so Input maps a typed number
        /// straight back to its object.
        /// </summary>
        private static List<object> Show(App app)
        {
            List<object> screen = new List<object>();
            PhoneApplicationPage page = app.RootFrame.Content as PhoneApplicationPage;
            HashSet<object> flashing = new HashSet<object>();
            // Only begun storyboards in the page's own Resources are looked at; the targets of
            // their children are marked as flashing.
            foreach (Storyboard storyboard in page.Resources.Values.OfType<Storyboard>().Where(s => s.IsBegun))
            {
                flashing.UnionWith(storyboard.Children.Select(c => c.GetValue(Storyboard.TargetProperty)));
            }
            Console.WriteLine();
            Console.WriteLine("== " + page.GetType().Name + " ==");
            Show(page.Content, 0, screen, flashing);
            foreach (Popup popup in VisualTreeHelper.GetOpenPopups())
            {
                Console.WriteLine("== popup ==");
                Show(popup.Child, 0, screen, flashing);
            }
            if (page.ApplicationBar != null)
            {
                Console.WriteLine("== menu ==");
                foreach (ApplicationBarMenuItem item in page.ApplicationBar.MenuItems)
                {
                    screen.Add(item);
                    Console.WriteLine("{0,3} {1}", screen.Count, item.Text);
                }
            }
            return screen;
        }

        /// <summary>
        /// Depth-first, parent before children, so each element gets its number before its
        /// descendants, and each level is indented two more spaces.
        /// </summary>
        private static void Show(DependencyObject element, int depth, List<object> screen, HashSet<object> flashing)
        {
            screen.Add(element);
            string line = element.GetType().Name;
            FrameworkElement fe = element as FrameworkElement;
            if (!string.IsNullOrEmpty(fe.Name)) line += " " + fe.Name;
            if (element is TextBlock) line += " \"" + (element as TextBlock).Text + "\"";
            if (element is TextBox) line += " \"" + (element as TextBox).Text + "\"";
            if (element is ContentControl) line += " \"" + (element as ContentControl).Content + "\"";
            if (element is ToggleButton) line += (element as ToggleButton).IsChecked == true ? " [x]" : " [ ]";
            if (fe.Parent is Canvas && fe.GetValue(Canvas.LeftProperty) != null)
            {
                line += " at (" + fe.GetValue(Canvas.LeftProperty) + ", " + fe.GetValue(Canvas.TopProperty) + ")";
            }
            if (element is Image && (element as Image).Source is BitmapImage)
            {
                line += " " + ((element as Image).Source as BitmapImage).UriSource;
            }
            // Only the element's own flags are marked; an element inside a disabled or collapsed
            // parent shows no mark, though Tap ignores it as well.
            if ((element is Control && !(element as Control).IsEnabled) || !fe.IsHitTestVisible) line += " disabled";
            if (fe.Visibility == Visibility.Collapsed) line += " hidden";
            if (flashing.Contains(element)) line += " flashing";
            Console.WriteLine("{0,3} {1}{2}", screen.Count, new string(' ', depth * 2), line);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Show(VisualTreeHelper.GetChild(element, i), depth + 1, screen, flashing);
            }
        }
    }
}
