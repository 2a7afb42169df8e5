using System;
using System.IO;
using System.IO.IsolatedStorage;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.WindowsPhone.Tasks;
using WindowsPhone.Device;

namespace Tasks.Tests
{
    /// <summary>
    /// Starts the app on the stand-in phone as examples/Phone does, over a fresh phone: an empty
    /// isolated store, only the main tile, nothing scheduled or launched.
    /// </summary>
    public static class Phone
    {
        private static Device device;

        public static StringWriter Output { get; private set; }

        /// <summary>
        /// Wipes the phone; the store keeps what <paramref name="prepare"/> writes before the start.
        /// </summary>
        public static Device Start(Action prepare = null)
        {
            Reset();
            if (prepare != null)
            {
                prepare();
            }

            return Launch();
        }

        /// <summary>
        /// Closes the running app and starts it again over the same store, as the next start does.
        /// </summary>
        public static Device Restart()
        {
            Close();
            return Launch();
        }

        /// <summary>
        /// Runs the commands on the device and returns the screen after them.
        /// </summary>
        public static string Run(string commands)
        {
            device.Run(commands);
            return device.Screen();
        }

        public static void Reset()
        {
            Close();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.Remove();
            }

            ShellTile.Reset();
            ScheduledActionService.Reset();
            LaunchedTasks.Items.Clear();
        }

        private static Device Launch()
        {
            ScheduledActionService.AgentType = typeof(ScheduledAgent);
            App app = new App();
            Output = new StringWriter();
            device = new Device(new StringReader(string.Empty), Output);
            device.Launch(app.RootFrame, new Uri("/Views/MainPage.xaml", UriKind.Relative));
            return device;
        }

        private static void Close()
        {
            if (device != null && !device.IsClosed)
            {
                device.Run("quit");
            }

            device = null;
        }
    }
}
