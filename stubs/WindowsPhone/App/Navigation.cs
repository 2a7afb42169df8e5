// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Navigation); not the real
// thing. The frame (PhoneApplicationFrame) does the navigating; these are its events and the
// page's view of it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Navigation event arguments and handler delegates, a query-string reader that splits a URI
    /// after '?' into unescaped keys and values, and a page-side service that hands each call on to
    /// the frame. Only the New and Back modes exist in this stub, while Silverlight's
    /// NavigationMode also has Forward and Refresh.
    /// </summary>
    public enum NavigationMode
    {
        New,
        Back
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, NavigationMode mode)
        {
            this.Uri = uri;
            this.NavigationMode = mode;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            this.Uri = uri;
            this.NavigationMode = mode;
        }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class JournalEntryRemovedEventArgs : EventArgs
    {
        internal JournalEntryRemovedEventArgs()
        {
        }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            this.Uri = uri;
            this.Exception = exception;
        }

        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// The query string of the URI that a page was navigated to, decoded.
    /// </summary>
    public sealed class NavigationContext
    {
        internal NavigationContext(Uri uri)
        {
            this.QueryString = new Dictionary<string, string>();
            string text = uri.OriginalString;
            int start = text.IndexOf('?');
            if (start < 0)
            {
                return;
            }

            foreach (string pair in text.Substring(start + 1).Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                this.QueryString[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
            }
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    /// <summary>
    /// The page's handle on the frame that shows it.
    /// </summary>
    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return this.frame.CanGoBack; }
        }

        public Uri CurrentSource
        {
            get { return this.frame.CurrentSource; }
        }

        public bool Navigate(Uri source)
        {
            return this.frame.Navigate(source);
        }

        public void GoBack()
        {
            this.frame.GoBack();
        }

        public void RemoveBackEntry()
        {
            this.frame.RemoveBackEntry();
        }
    }
}
