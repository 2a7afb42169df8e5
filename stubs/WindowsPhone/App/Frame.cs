// Part of the stand-in for Silverlight for Windows Phone (Microsoft.Phone.Controls frame and page);
// not the real thing. The frame finds a page by the x:Class of its embedded XAML, keeps the pages
// navigated from on its back stack, and tells each page what happens to it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }

    public enum PageOrientation
    {
        Portrait = 1,
        Landscape = 2
    }

    /// <summary>
    /// Shows one page at a time and navigates between pages.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly List<KeyValuePair<Uri, PhoneApplicationPage>> backStack = new List<KeyValuePair<Uri, PhoneApplicationPage>>();

        public PhoneApplicationFrame()
        {
            this.NavigationService = new NavigationService(this);
        }

        public event NavigatingCancelEventHandler Navigating;

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public Uri CurrentSource { get; private set; }

        public bool CanGoBack
        {
            get { return this.backStack.Count > 0; }
        }

        internal NavigationService NavigationService { get; private set; }

        // The source of the page shown before the current one.
        internal Uri PreviousSource { get; private set; }

        /// <summary>
        /// Navigates to the page of a URI such as /Views/Page.xaml?Id=1. As on the phone, the
        /// navigation happens after the caller's work is done, from the UI queue.
        /// </summary>
        public bool Navigate(Uri source)
        {
            this.Dispatcher.BeginInvoke(delegate { this.Show(source, NavigationMode.New); });
            return true;
        }

        public void GoBack()
        {
            if (!this.CanGoBack)
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }

            this.Dispatcher.BeginInvoke(delegate { this.Show(null, NavigationMode.Back); });
        }

        public void RemoveBackEntry()
        {
            if (this.CanGoBack)
            {
                PhoneApplicationPage page = this.backStack[this.backStack.Count - 1].Value;
                this.backStack.RemoveAt(this.backStack.Count - 1);
                page.OnRemovedFromJournal(new JournalEntryRemovedEventArgs());
            }
        }

        /// <summary>
        /// The shown page's transition has ended (the Telerik frame raises an event for it).
        /// </summary>
        internal virtual void OnTransitionCompleted()
        {
        }

        private static Type FindPage(Uri source)
        {
            string path = source.OriginalString.Split('?')[0];
            string name = null;
            using (Stream stream = XamlLoader.OpenXaml(new Uri(path, UriKind.Relative)))
            {
                if (stream != null)
                {
                    XmlReader reader = XmlReader.Create(stream);
                    reader.MoveToContent();
                    name = reader.GetAttribute("Class", "http://schemas.microsoft.com/winfx/2006/xaml");
                }
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = name == null ? null : assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }

            throw new InvalidOperationException("No page at " + path + ".");
        }

        private void Show(Uri source, NavigationMode mode)
        {
            PhoneApplicationPage page = null;
            if (mode == NavigationMode.Back)
            {
                if (!this.CanGoBack)
                {
                    return;
                }

                source = this.backStack[this.backStack.Count - 1].Key;
                page = this.backStack[this.backStack.Count - 1].Value;
            }

            PhoneApplicationPage old = this.Content as PhoneApplicationPage;
            NavigatingCancelEventArgs navigating = new NavigatingCancelEventArgs(source, mode);
            if (this.Navigating != null)
            {
                this.Navigating(this, navigating);
            }

            if (old != null)
            {
                old.OnNavigatingFrom(navigating);
            }

            if (navigating.Cancel)
            {
                return;
            }

            if (page == null)
            {
                // An unknown page fails the navigation; a page that fails to build is the app's
                // own fault and goes on to UnhandledException.
                Type type;
                try
                {
                    type = FindPage(source);
                }
                catch (Exception e)
                {
                    if (this.NavigationFailed != null)
                    {
                        this.NavigationFailed(this, new NavigationFailedEventArgs(source, e));
                    }

                    return;
                }

                page = (PhoneApplicationPage)type.GetConstructor(Type.EmptyTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
                page.NavigationContext = new NavigationContext(source);
                page.NavigationService = this.NavigationService;
            }

            if (mode == NavigationMode.Back)
            {
                this.backStack.RemoveAt(this.backStack.Count - 1);
            }
            else if (old != null)
            {
                this.backStack.Add(new KeyValuePair<Uri, PhoneApplicationPage>(this.CurrentSource, old));
            }

            NavigationEventArgs navigated = new NavigationEventArgs(source, mode);
            if (old != null)
            {
                old.OnNavigatedFrom(navigated);

                // Back from a page takes it out of the journal.
                if (mode == NavigationMode.Back)
                {
                    old.OnRemovedFromJournal(new JournalEntryRemovedEventArgs());
                }
            }

            this.PreviousSource = this.CurrentSource;
            this.CurrentSource = source;
            this.Content = page;
            if (this.Navigated != null)
            {
                this.Navigated(this, navigated);
            }

            page.OnNavigatedTo(navigated);

            // As in Silverlight, Loaded comes from the UI queue after the page is shown, so what
            // OnNavigatedTo queued runs before it.
            this.Dispatcher.BeginInvoke(delegate
            {
                page.OnLoadedTree();
                this.OnTransitionCompleted();
            });
        }
    }

    /// <summary>
    /// A page of the app, shown by the frame.
    /// </summary>
    public class PhoneApplicationPage : UserControl
    {
        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        /// <summary>
        /// Gets what the page keeps for itself while it lives (on the back stack too).
        /// </summary>
        public IDictionary<string, object> State
        {
            get { return this.state; }
        }

        public IApplicationBar ApplicationBar { get; set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        /// <summary>
        /// The page is gone from the journal (Back from it, or RemoveBackEntry) and is not shown again.
        /// </summary>
        protected internal virtual void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
        }

        /// <summary>
        /// The phone's Back key was pressed on this page; cancelling it keeps the page.
        /// </summary>
        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }
}
