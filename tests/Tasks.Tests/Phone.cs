using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using SynchronizationModels;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using WindowsPhone.Device;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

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

            return Launch(string.Empty);
        }

        /// <summary>
        /// Closes the running app and starts it again over the same store, as the next start does;
        /// the message boxes of the start take their answers from <paramref name="answers"/>.
        /// </summary>
        public static Device Restart(string answers = "")
        {
            Close();
            return Launch(answers);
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

            // A new phone is a new process: the ids handed out start again at 1.
            foreach (Type model in new Type[] { typeof(Task), typeof(TaskCategory), typeof(Project), typeof(OutlookCloudTaskProvider), typeof(TaskMapper), typeof(DeletedTask) })
            {
                typeof(IdentityTrigger<>).MakeGenericType(model).GetField("nextId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
            }
        }

        private static Device Launch(string answers)
        {
            ScheduledActionService.AgentType = typeof(ScheduledAgent);
            App app = new App();
            Output = new StringWriter();
            device = new Device(new StringReader(answers), Output);
            device.Launch(app.RootFrame, new Uri("/Views/MainPage.xaml", UriKind.Relative));
            return device;
        }

        private static void Close()
        {
            if (device != null && !device.IsClosed)
            {
                // A sync still under way ends first, so that its answer does not reach the next app.
                for (int i = 0; i < 100 && SynchronizationManager.IsSyncInProgress; i++)
                {
                    device.Run("wait 0.2");
                }

                device.Run("quit");
            }

            device = null;
        }
    }
}
