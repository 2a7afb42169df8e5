// Part of the stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Scheduler); not the real thing.
// The phone's scheduler keeps the app's reminders and background tasks; RunAgents plays its part of
// starting the background agent that the manifest names (AgentType). As the phone keeps them when the
// app closes, the actions are kept in a file in the user's profile, beside the ProtectedData key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Phone.Scheduler
{
    /// <summary>
    /// How the last run of a background agent ended.
    /// </summary>
    public enum AgentExitReason
    {
        None,
        Completed,
        UnhandledException
    }

    /// <summary>
    /// Something the phone's scheduler holds under a unique name.
    /// </summary>
    [JsonDerivedType(typeof(Reminder), "Reminder")]
    [JsonDerivedType(typeof(PeriodicTask), "PeriodicTask")]
    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            this.Name = name;
            this.BeginTime = DateTime.Now;
            this.ExpirationTime = DateTime.MaxValue;
            this.IsEnabled = true;
        }

        public string Name { get; private set; }

        public DateTime BeginTime { get; set; }

        public DateTime ExpirationTime { get; set; }

        /// <summary>
        /// Gets whether the user lets the action run; on the phone the user turns background tasks
        /// off in the settings page. It has a setter so that the value kept in scheduler.json is
        /// read back.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets whether the scheduler holds the action and it has not expired.
        /// </summary>
        public bool IsScheduled
        {
            get { return ScheduledActionService.Find(this.Name) == this && DateTime.Now < this.ExpirationTime; }
        }
    }

    public abstract class ScheduledNotification : ScheduledAction
    {
        protected ScheduledNotification(string name)
            : base(name)
        {
        }

        public string Title { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// A reminder the phone shows at BeginTime; tapping it opens NavigationUri.
    /// </summary>
    public class Reminder : ScheduledNotification
    {
        public Reminder(string name)
            : base(name)
        {
        }

        public Uri NavigationUri { get; set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name)
            : base(name)
        {
        }

        public string Description { get; set; }

        public DateTime LastScheduledTime { get; internal set; }

        public AgentExitReason LastExitReason { get; internal set; }
    }

    /// <summary>
    /// A task that runs the background agent every half hour.
    /// </summary>
    public class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name)
            : base(name)
        {
        }
    }

    /// <summary>
    /// The app's background agent; the scheduler creates one for each run of a scheduled task.
    /// </summary>
    public abstract class ScheduledTaskAgent
    {
        private ScheduledTask task;

        protected abstract void OnInvoke(ScheduledTask task);

        /// <summary>
        /// Tells the scheduler that the agent has finished its work.
        /// </summary>
        protected void NotifyComplete()
        {
            this.task.LastExitReason = AgentExitReason.Completed;
        }

        internal void Invoke(ScheduledTask task)
        {
            this.task = task;
            task.LastScheduledTime = DateTime.Now;
            task.LastExitReason = AgentExitReason.None;
            try
            {
                this.OnInvoke(task);
            }
            catch (Exception)
            {
                task.LastExitReason = AgentExitReason.UnhandledException;
                throw;
            }
        }
    }

    /// <summary>
    /// The phone's scheduler.
    /// </summary>
    public static class ScheduledActionService
    {
        private static readonly List<ScheduledAction> actions = new List<ScheduledAction>();

        static ScheduledActionService()
        {
            if (File.Exists(StoreFile))
            {
                actions.AddRange(JsonSerializer.Deserialize<List<ScheduledAction>>(File.ReadAllText(StoreFile)));
            }
        }

        /// <summary>
        /// Gets or sets the background agent class, which the app's manifest names on the phone
        /// (stand-in only: the start program sets it).
        /// </summary>
        public static Type AgentType { get; set; }

        /// <summary>
        /// Schedules an action; the phone refuses a name it already holds.
        /// </summary>
        public static void Add(ScheduledAction action)
        {
            if (Find(action.Name) != null)
            {
                throw new InvalidOperationException("BNS Error: The action with name '" + action.Name + "' already exists.");
            }

            actions.Add(action);
            Save();
        }

        /// <summary>
        /// Gets the action with the given name, or null.
        /// </summary>
        public static ScheduledAction Find(string name)
        {
            foreach (ScheduledAction action in actions)
            {
                if (action.Name == name)
                {
                    return action;
                }
            }

            return null;
        }

        public static void Remove(string name)
        {
            ScheduledAction action = Find(name);
            if (action == null)
            {
                throw new InvalidOperationException("BNS Error: The action with name '" + name + "' does not exist.");
            }

            actions.Remove(action);
            Save();
        }

        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction
        {
            List<T> found = new List<T>();
            foreach (ScheduledAction action in actions)
            {
                if (action is T)
                {
                    found.Add((T)action);
                }
            }

            return found;
        }

        /// <summary>
        /// Runs the background agent once for each scheduled, enabled task, as the phone does every
        /// half hour (stand-in only: for the device and tests).
        /// </summary>
        public static void RunAgents()
        {
            foreach (ScheduledTask task in GetActions<ScheduledTask>())
            {
                if (task.IsScheduled && task.IsEnabled)
                {
                    ((ScheduledTaskAgent)Activator.CreateInstance(AgentType)).Invoke(task);
                }
            }
        }

        /// <summary>
        /// Forgets every action, the kept ones too (stand-in only: for tests); AgentType stays as the
        /// manifest has it.
        /// </summary>
        public static void Reset()
        {
            actions.Clear();
            if (File.Exists(StoreFile))
            {
                File.Delete(StoreFile);
            }
        }

        private static string StoreFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WindowsPhoneStandIn", "scheduler.json"); }
        }

        /// <summary>
        /// Writes the actions with their concrete types, so that a reminder comes back as a Reminder.
        /// </summary>
        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
            File.WriteAllText(StoreFile, JsonSerializer.Serialize(actions));
        }
    }
}
