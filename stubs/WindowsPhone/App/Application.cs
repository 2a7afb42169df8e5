// Part of the stand-in for Silverlight for Windows Phone (System.Windows Application, Deployment,
// lifetime services, System.Windows.Interop host settings); not the real thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The running app: its resources, root visual and lifetime objects.
    /// </summary>
    public class Application
    {
        private readonly ResourceDictionary resources = new ResourceDictionary();

        public Application()
        {
            Current = this;
            this.Host = new SilverlightHost();
            this.ApplicationLifetimeObjects = new List<object>();
            this.resources.MergedDictionaries.Add(ThemeResources());

            // The phone makes each app's Shared/ShellContent folder, where tile images go, when it
            // installs the app.
            using (System.IO.IsolatedStorage.IsolatedStorageFile store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("Shared/ShellContent");
            }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static Application Current { get; private set; }

        /// <summary>
        /// Gets the app's resources; they start with the phone's theme resources (dark theme),
        /// kept in a merged dictionary so that the app may add its own under the same keys.
        /// </summary>
        public ResourceDictionary Resources
        {
            get { return this.resources; }
        }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; private set; }

        /// <summary>
        /// Gets the services that live as long as the app; the phone starts each
        /// IApplicationService among them when it starts the app and stops it when the app closes.
        /// </summary>
        public IList ApplicationLifetimeObjects { get; private set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>
        /// Raises UnhandledException for an exception that escaped UI work; true when a handler
        /// marked it handled, so that the app lives on.
        /// </summary>
        internal static bool OnUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(exception);
            if (Current != null && Current.UnhandledException != null)
            {
                Current.UnhandledException(Current, e);
            }

            return e.Handled;
        }

        private static ResourceDictionary ThemeResources()
        {
            ResourceDictionary theme = new ResourceDictionary();
            theme.Add("PhoneForegroundBrush", new SolidColorBrush(Colors.White));
            theme.Add("PhoneBackgroundBrush", new SolidColorBrush(Colors.Black));
            theme.Add("PhoneAccentBrush", new SolidColorBrush(Color.FromArgb(255, 27, 161, 226)));
            theme.Add("PhoneDarkThemeVisibility", Visibility.Visible);
            theme.Add("PhoneFontFamilyNormal", new FontFamily("Segoe WP"));
            theme.Add("PhoneFontSizeNormal", 20.0);
            theme.Add("PhoneTextNormalStyle", new Style(typeof(TextBlock)));
            theme.Add("PhoneTextLargeStyle", new Style(typeof(TextBlock)));
            theme.Add("PhoneTextTitle1Style", new Style(typeof(TextBlock)));
            return theme;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            this.ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// A service that the phone starts with the app and stops when the app closes.
    /// </summary>
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);

        void StopService();
    }

    public class ApplicationServiceContext
    {
    }

    /// <summary>
    /// The app's deployment; its dispatcher is the UI thread's.
    /// </summary>
    public class Deployment
    {
        private static readonly Deployment current = new Deployment();

        private Deployment()
        {
            this.Dispatcher = new Dispatcher();
        }

        public static Deployment Current
        {
            get { return current; }
        }

        public Dispatcher Dispatcher { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            this.Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        /// <summary>
        /// Gets or sets whether the frame rate counter is shown; nothing is rendered here, so it
        /// is only kept.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}
