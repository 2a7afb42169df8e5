/*
 * Enumerates task repeat patterns, once (No) through yearly, mapped to underlying values 0 to 5 in
 * declared order. Each Description holds a "LocalizedKey:" resource name for display.
 */
using System.ComponentModel;

namespace Telerik.WindowsPhone.Tasks
{
    public enum TaskOcurrence
    {
        [Description("LocalizedKey:TaskOcurrenceOnceText")]
        No,
        [Description("LocalizedKey:TaskOcurrenceEveryDayText")]
        EveryDay,
        [Description("LocalizedKey:TaskOcurrenceEveryWeekdayText")]
        EveryWeekDay,
        [Description("LocalizedKey:TaskOcurrenceEveryWeekText")]
        EveryWeek,
        [Description("LocalizedKey:TaskOcurrenceEveryMonthText")]
        EveryMonth,
        [Description("LocalizedKey:TaskOcurrenceEveryYearText")]
        EveryYear
    }
}
