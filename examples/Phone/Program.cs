using System;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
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
        public static void Main()
        {
            // The manifest names the background agent; the scheduler runs it for the app's tasks.
            ScheduledActionService.AgentType = typeof(ScheduledAgent);

            App app = new App();
            Device device = new Device(Console.In, Console.Out);
            device.Launch(app.RootFrame, new Uri("/Views/MainPage.xaml", UriKind.Relative));
            device.Run(Console.In);
        }
    }
}
