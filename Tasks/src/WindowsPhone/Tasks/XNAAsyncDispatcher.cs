/*
 * Application service that pumps XNA's FrameworkDispatcher on a DispatcherTimer, which XNA
 * features such as audio need inside a Silverlight phone app. The constructor builds the timer,
 * StartService starts it and StopService stops it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Xna.Framework;

namespace Telerik.WindowsPhone.Tasks
{
    public class XNAAsyncDispatcher : IApplicationService
    {
        private DispatcherTimer frameworkDispatcherTimer;

        /// <summary>
        /// dispatchInterval sets the tick period. Nothing is pumped until StartService starts the
        /// timer.
        /// </summary>
        public XNAAsyncDispatcher(TimeSpan dispatchInterval)
        {
            this.frameworkDispatcherTimer = new DispatcherTimer();
            this.frameworkDispatcherTimer.Tick += new EventHandler(this.frameworkDispatcherTimer_Tick);
            this.frameworkDispatcherTimer.Interval = dispatchInterval;
        }

        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            this.frameworkDispatcherTimer.Start();
        }

        void IApplicationService.StopService()
        {
            this.frameworkDispatcherTimer.Stop();
        }

        /// <summary>
        /// Ticks run on the dispatcher thread that created the timer, so Update is called from the
        /// UI thread.
        /// </summary>
        private void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }
    }
}
