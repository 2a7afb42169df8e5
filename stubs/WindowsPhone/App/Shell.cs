// Part of the stand-in for Silverlight for Windows Phone (Microsoft.Phone.Shell application bar,
// system tray and application service); not the real thing. The device shows the bar and the tray
// and taps the bar's buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }

        bool IsMenuEnabled { get; set; }

        IList Buttons { get; }

        IList MenuItems { get; }
    }

    /// <summary>
    /// The bar at the bottom of a page: icon buttons, and a menu of text items.
    /// </summary>
    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            this.IsVisible = true;
            this.IsMenuEnabled = true;
            this.Buttons = new List<object>();
            this.MenuItems = new List<object>();
        }

        public bool IsVisible { get; set; }

        public bool IsMenuEnabled { get; set; }

        public IList Buttons { get; private set; }

        public IList MenuItems { get; private set; }
    }

    /// <summary>
    /// A text item of the bar's menu.
    /// </summary>
    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            this.IsEnabled = true;
        }

        public ApplicationBarMenuItem(string text)
            : this()
        {
            this.Text = text;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        internal void PerformClick()
        {
            if (this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// An icon button of the bar; it has the menu item's text, state and click.
    /// </summary>
    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton(Uri iconUri)
        {
            this.IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    /// <summary>
    /// The strip at the top of the screen, with the app's progress indicator.
    /// </summary>
    public static class SystemTray
    {
        static SystemTray()
        {
            IsVisible = true;
        }

        public static bool IsVisible { get; set; }

        public static ProgressIndicator ProgressIndicator { get; set; }
    }

    public class ProgressIndicator
    {
        public bool IsVisible { get; set; }

        public bool IsIndeterminate { get; set; }

        public string Text { get; set; }

        public double Value { get; set; }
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

    /// <summary>
    /// Tells the app when the phone launches and closes it.
    /// </summary>
    public class PhoneApplicationService : IApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        // The device neither suspends nor resumes the app, so these two are never raised.
        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// Gets or sets whether the app is stopped when the phone locks; the device never locks.
        /// </summary>
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        void IApplicationService.StartService(ApplicationServiceContext context)
        {
        }

        void IApplicationService.StopService()
        {
        }

        internal void OnLaunching()
        {
            if (this.Launching != null)
            {
                this.Launching(this, new LaunchingEventArgs());
            }
        }

        internal void OnClosing()
        {
            if (this.Closing != null)
            {
                this.Closing(this, new ClosingEventArgs());
            }
        }
    }
}
