/*
 * Sets up the phone application. The constructor hooks exception reporting, builds the root frame
 * with its transitions, registers a lifetime object and merges a light or dark theme dictionary
 * into the application resources. The frame becomes the root visual only after the first
 * navigation finishes, through a Navigated handler that removes itself. Launching runs the
 * ApplicationHelpers startup steps, and PhoneTheme reports the theme and network type as
 * name/value strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class App : Application
    {
        /// <summary>
        /// Guard that makes InitializePhoneApplication build the frame only once.
        /// </summary>
        private bool phoneApplicationInitialized;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            this.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(Application_UnhandledException);

            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();
            InitializePhoneApplication();

            this.ApplicationLifetimeObjects.Add(new XNAAsyncDispatcher(TimeSpan.FromMilliseconds(50)));

            // The theme file is chosen from the phone's current theme, read through IsDarkTheme
            // from the application resources.
            this.LoadThemeResources(new[] { this.GetThemeSettingsUri() });
        }

        public bool IsDarkTheme
        {
            get
            {
                // The phone supplies PhoneDarkThemeVisibility as Visible when the dark theme is
                // active.
                return (Visibility)this.Resources["PhoneDarkThemeVisibility"] == Visibility.Visible;
            }
        }

        private string GetThemeSettingsUri()
        {
            // Component path into the Tasks assembly's Themes folder, so the dark theme yields
            // "/Tasks;Component/Themes/Dark.xaml".
            string themesFolder = "/Tasks;Component/Themes/";
            string themeFile;
            if (this.IsDarkTheme)
            {
                themeFile = "Dark.xaml";
            }
            else
            {
                themeFile = "Light.xaml";
            }

            return themesFolder + themeFile;
        }

        private void LoadThemeResources(string[] uriStrings)
        {
            foreach (string uriString in uriStrings)
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                dictionary.Source = new Uri(uriString, UriKind.Relative);
                // Each value is detached from the loaded dictionary before being added to the
                // application resources, so one object is never held by two dictionaries; Add
                // throws if the application resources already contain the key.
                foreach (object key in dictionary.Keys)
                {
                    object resource = dictionary[key];
                    dictionary.Remove(key);
                    this.Resources.Add(key, resource);
                }
            }
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // These calls run only on a fresh launch, not on Activated, so they are not repeated
            // when the app resumes.
            ApplicationHelpers.ScheduleMasterTileUpdateAgent();
            ApplicationHelpers.PerformSystemHealing();
            ApplicationHelpers.SetRunUnderLock();
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is handed off for reporting before the debugger break; e.Handled is
            // never set, so the exception still ends the application.
            Utils.LittleWatson.ReportException(e.ExceptionObject, null);

            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
            {
                return;
            }

            // Only the forward in and out animations are set to 300 ms; the backward animations
            // keep their defaults.
            RadTransition transition = new RadContinuumAndSlideTransition();
            transition.ForwardInAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            transition.ForwardOutAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));

            RootFrame = new RadPhoneApplicationFrame() { Transition = transition };
            RootFrame.SetValue(InteractionEffectManager.IsInteractionEnabledProperty, true);
            // Enables the interaction effect on the whole frame and admits RadDataBoundListBoxItem
            // among the element types it applies to.
            InteractionEffectManager.AllowedTypes.Add(typeof(RadDataBoundListBoxItem));

            // Hooked before the first navigation, so RootVisual is set only once the start page
            // has loaded and no blank frame is shown.
            RootFrame.Navigated += new NavigatedEventHandler(CompleteInitializePhoneApplication);
            RootFrame.NavigationFailed += new NavigationFailedEventHandler(RootFrame_NavigationFailed);

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (this.RootVisual != RootFrame)
            {
                this.RootVisual = RootFrame;
            }

            // Every start page other than MainPage.xaml gets the frame background here; since the
            // handler then removes itself, this happens only for the first navigation.
            if (!e.Uri.OriginalString.Contains("MainPage.xaml"))
            {
                ApplicationHelpers.SetRootFrameBackground();
            }

            // A new delegate instance can unhook the handler because delegates compare equal by
            // target and method.
            RootFrame.Navigated -= new NavigatedEventHandler(CompleteInitializePhoneApplication);
        }

        public static IDictionary<string, string> PhoneTheme()
        {
            SolidColorBrush backgroundBrush = Application.Current.Resources["PhoneBackgroundBrush"] as SolidColorBrush;
            Dictionary<string, string> info = new Dictionary<string, string>();
            // Light is reported only when the background brush is exactly white; any other color
            // reads as Dark.
            info.Add("Phone Theme", backgroundBrush.Color == Colors.White ? "Light" : "Dark");
            info.Add("Network Connection", NetworkInterface.NetworkInterfaceType.ToString());
            return info;
        }
    }
}
