/*
 * Scheduler entry point that refreshes the tiles for the task named in BackgroundAgentsInfo.
 */
using Microsoft.Phone.Scheduler;

namespace LiveTilesUpdateAgent
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        #region Overrides of ScheduledTaskAgent

        protected override void OnInvoke(ScheduledTask task)
        {   
            if (task.Name == BackgroundAgentsInfo.PeriodicTaskName)
            {
                PeriodicAgent.UpdateMasterTile();
                PeriodicAgent.UpdateSecondaryTiles();
            }
            // Ends the run for any task name.
            NotifyComplete();
        }

        #endregion
    }
}
