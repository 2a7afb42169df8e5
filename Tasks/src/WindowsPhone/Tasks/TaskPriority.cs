/*
 * Ranks task priority in ascending order, low through must, as underlying values 0 to 3.
 * Descriptions hold "LocalizedKey:" resource names.
 */
using System.ComponentModel;

namespace Telerik.WindowsPhone.Tasks
{
    public enum TaskPriority
    {
        [Description("LocalizedKey:TaskPriorityLowPriorityText")]
        low,
        [Description("LocalizedKey:TaskPriorityMediumPriorityText")]
        medium,
        [Description("LocalizedKey:TaskPriorityHighPriorityText")]
        high,
        [Description("LocalizedKey:TaskPriorityMustPriorityText")]
        must
    }
}
