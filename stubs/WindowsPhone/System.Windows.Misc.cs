// Stand-in for the Windows Phone SDK (Silverlight's System.Windows.Input, .Navigation and
// .Threading): touch arguments, navigation and the UI thread's queue, which the phone's part and
// the tests run with ProcessQueue after each input.
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        internal MouseButtonEventArgs(Point position)
        {
            this.position = position;
        }

        /// <summary>
        /// The point of the tap, given in the tapped element's own coordinates.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return position;
        }
    }
}

namespace System.Windows.Navigation
{
    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();

        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }

        /// <summary>
        /// The phone's part: runs the queue, and what it queues in turn, until it is empty.
        /// </summary>
        public void ProcessQueue()
        {
            while (queue.Count > 0)
            {
                queue.Dequeue()();
            }
        }
    }
}
