// Stand-in for the Windows Phone SDK (Microsoft.Phone): the frame and its pages, with the phone's
// asynchronous navigation; the application service and its lifetime events, raised by the phone's
// part; the application bar; and the email composer and store review page, which are not rebuilt:
// Show prints what the phone would open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack { get { return backStack.Count > 0; } }

        /// <summary>
        /// Queues the navigation and returns at once, as the phone does.
        /// </summary>
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Open(source));
            return true;
        }

        /// <summary>
        /// The Back key: returns to the previous page instance, also through the queue.
        /// </summary>
        public void GoBack()
        {
            Dispatcher.BeginInvoke(() => Show(backStack.Pop(), false));
        }

        private void Open(Uri source)
        {
            Assembly app = Application.Current.GetType().Assembly;
            XElement root = XamlLoader.Read(app, source.OriginalString.TrimStart('/'));
            if (root == null)
            {
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, new NavigationFailedEventArgs());
                }
                return;
            }
            Type type = app.GetType(root.Attribute(XamlLoader.XamlNamespace + "Class").Value, true);
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationService = new NavigationService(this);
            Show(page, true);
        }

        private void Show(PhoneApplicationPage page, bool forward)
        {
            // The arguments carry no Uri or NavigationMode, unlike the SDK's, so a page cannot
            // tell a forward visit from a return by them.
            NavigationEventArgs args = new NavigationEventArgs();
            PhoneApplicationPage from = Content as PhoneApplicationPage;
            if (from != null)
            {
                from.OnNavigatedFrom(args);
                if (forward)
                {
                    backStack.Push(from);
                }
            }
            Content = page;
            if (Navigated != null)
            {
                Navigated(this, args);
            }
            page.OnNavigatedTo(args);
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public ApplicationBar ApplicationBar { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        // The phone's part raises the app's lifetime events.
        public void RaiseLaunching()
        {
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        public void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }

        public void RaiseActivated()
        {
            if (Activated != null) Activated(this, new ActivatedEventArgs());
        }

        public void RaiseDeactivated()
        {
            if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs());
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ApplicationBar
    {
        public IList MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>
        /// The phone's touch on this menu item.
        /// </summary>
        public void Tap()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("[phone] email composer: To: {0}, Subject: \"{1}\", Body: \"{2}\"", To, Subject, Body);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("[phone] store review page of {0}", Application.Current.GetType().Assembly.GetName().Name);
        }
    }
}
