/*
 * Lists a task's reminder options: none, at start time, then fixed spans from five minutes to one
 * week in ascending order. Each Description is a "LocalizedKey:" resource name.
 */
using System.ComponentModel;

namespace Telerik.WindowsPhone.Tasks
{
    public enum TaskReminder
    {
        /// <summary>
        /// No has value 0, the enum default, so an unset TaskReminder means no reminder.
        /// </summary>
        [Description("LocalizedKey:TaskReminderNoReminderText")]
        No,
        [Description("LocalizedKey:TaskReminderAtStartTimeText")]
        AtStartTime,
        [Description("LocalizedKey:TaskReminder5MinsText")]
        Minutes5,
        [Description("LocalizedKey:TaskReminder10MinsText")]
        Minutes10,
        [Description("LocalizedKey:TaskReminder30MinsText")]
        Minutes30,
        [Description("LocalizedKey:TaskReminder1HourText")]
        Hours1,
        [Description("LocalizedKey:TaskReminder18HoursText")]
        Hours18,
        [Description("LocalizedKey:TaskReminder1DayText")]
        Day1,
        [Description("LocalizedKey:TaskReminder1WeekText")]
        Week1
    }
}
