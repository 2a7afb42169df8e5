using System;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
using Microsoft.Xna.Framework.Media;
using Telerik.WindowsPhone.Tasks;
using WindowsPhone.Device;

namespace Phone
{
    /// <summary>
    /// Does the phone's part: starts the app on its first page and hands the screen and touch to
    /// the device, which reads one command a line from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments, as the phone starts the app: [START-URI [TOKEN PICTURE-FILE]], a pinned
        /// tile's address, or the first page with the token of a picture shared to the app.
        /// </summary>
        public static void Main(string[] args)
        {
            // The manifest names the background agent; the scheduler runs it for the app's tasks.
            ScheduledActionService.AgentType = typeof(ScheduledAgent);

            if (args.Length > 2)
            {
                MediaLibrary.AddPicture(args[1], args[2]);
            }

            App app = new App();
            Device device = new Device(Console.In, Console.Out);
            device.Launch(app.RootFrame, new Uri(args.Length > 0 ? args[0] : "/Views/MainPage.xaml", UriKind.Relative));
            device.Run(Console.In);
        }
    }
}
