// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Threading); not the real
// thing. One UI queue, pumped by the device, with the timers that tick through it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's queue of work. The thread that pumps it is the UI thread, and the queue is
    /// that thread's SynchronizationContext, so asynchronous completions come back through it.
    /// </summary>
    public class Dispatcher
    {
        // The exception that is ending the app.
        private static Exception crash;

        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        private readonly SynchronizationContext context;

        internal Dispatcher()
        {
            this.context = new DispatcherSynchronizationContext(this);
        }

        /// <summary>
        /// Queues the action; it runs on the UI thread when the queue is next pumped.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            lock (this.queue)
            {
                this.queue.Enqueue(a);
                Monitor.PulseAll(this.queue);
            }
        }

        /// <summary>
        /// Runs the queued work and the timers that fall due, from the calling thread, which
        /// becomes the UI thread, until the given time has passed and nothing is left to run.
        /// </summary>
        internal void Run(TimeSpan time)
        {
            SynchronizationContext.SetSynchronizationContext(this.context);
            DateTime end = DateTime.UtcNow + time;
            Action next;
            while ((next = this.Next(end)) != null)
            {
                Invoke(next);
            }
        }

        /// <summary>
        /// Runs one piece of UI work. An exception that escapes it goes to
        /// Application.UnhandledException, and is thrown on (it ends the app) unless a handler
        /// marks it handled.
        /// </summary>
        internal static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // An exception that a nested pump has already raised goes on as it is.
                if (e == crash || !Application.OnUnhandledException(e))
                {
                    crash = e;
                    throw;
                }
            }
        }

        internal void SetTimer(DispatcherTimer timer, bool enabled)
        {
            lock (this.queue)
            {
                this.timers.Remove(timer);
                if (enabled)
                {
                    this.timers.Add(timer);
                }

                Monitor.PulseAll(this.queue);
            }
        }

        private Action Next(DateTime end)
        {
            lock (this.queue)
            {
                while (true)
                {
                    if (this.queue.Count > 0)
                    {
                        return this.queue.Dequeue();
                    }

                    DateTime now = DateTime.UtcNow;
                    DateTime wake = end;
                    foreach (DispatcherTimer timer in this.timers)
                    {
                        // A timer falling due after the end waits for the next pump, so that a
                        // short interval cannot keep the pump running.
                        if (timer.Due <= now && timer.Due <= end)
                        {
                            timer.Due = now + timer.Interval;
                            return timer.RaiseTick;
                        }

                        if (timer.Due < wake)
                        {
                            wake = timer.Due;
                        }
                    }

                    if (now >= end)
                    {
                        return null;
                    }

                    Monitor.Wait(this.queue, wake - now);
                }
            }
        }

        private class DispatcherSynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                this.dispatcher.BeginInvoke(delegate { d(state); });
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    /// <summary>
    /// Raises Tick on the UI thread every Interval while it runs.
    /// </summary>
    public class DispatcherTimer
    {
        public event EventHandler Tick;

        public TimeSpan Interval { get; set; }

        // When the next tick is due; the dispatcher keeps it.
        internal DateTime Due { get; set; }

        public void Start()
        {
            this.Due = DateTime.UtcNow + this.Interval;
            Deployment.Current.Dispatcher.SetTimer(this, true);
        }

        public void Stop()
        {
            Deployment.Current.Dispatcher.SetTimer(this, false);
        }

        internal void RaiseTick()
        {
            if (this.Tick != null)
            {
                this.Tick(this, EventArgs.Empty);
            }
        }
    }
}
