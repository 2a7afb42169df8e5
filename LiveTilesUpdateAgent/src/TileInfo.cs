/*
 * Holds one day's task counts read from the tile cache and turns them into master-tile data; it
 * also keeps the task and cache file names the agent looks up.
 */
using System;
using Microsoft.Phone.Shell;

namespace LiveTilesUpdateAgent
{
    public class TileInfo
    {
        /// <summary>
        /// Public fields and the implicit parameterless constructor let XmlSerializer read entries
        /// from the cache file; UpdateMasterTile compares Date with today's date.
        /// </summary>
        public DateTime Date;
        public int TodayTasksCount;
        public int OverdueTasksCount;

        public StandardTileData CreateShellTileData()
        {
            StandardTileData tileData = new StandardTileData
            {
                BackBackgroundImage = new Uri("/Images/Tiles/MasterTileBackBackground.png", UriKind.RelativeOrAbsolute),
                BackContent = TodayTasksCount + " " + Strings.TodayTasksText + "\n" +
                              OverdueTasksCount + " " + Strings.OverdueTasksText
            };

            // The front image reflects the total: above 9 it is many.png, at 0 noToDo.png,
            // otherwise a numbered image, so 3 today plus 4 overdue gives /Images/Tiles/7.png.
            int totalTasksCount = OverdueTasksCount + TodayTasksCount;
            int maxNumberedImage = 9;
            Uri backgroundImage;
            if (totalTasksCount > maxNumberedImage)
            {
                backgroundImage = new Uri("/Images/Tiles/many.png", UriKind.RelativeOrAbsolute);
            }
            else if (totalTasksCount == 0)
            {
                backgroundImage = new Uri("/Images/Tiles/noToDo.png", UriKind.RelativeOrAbsolute);
            }
            else
            {
                backgroundImage = new Uri("/Images/Tiles/" + totalTasksCount + ".png", UriKind.RelativeOrAbsolute);
            }
            tileData.BackgroundImage = backgroundImage;
            return tileData;
        }
    }

    public static class BackgroundAgentsInfo
    {
        /// <summary>
        /// PeriodicTaskName is matched in OnInvoke and used for Find and Remove;
        /// TileCacheInfoFileName is the file UpdateMasterTile reads.
        /// </summary>
        public static string PeriodicTaskName = "UpdateTiles";
        public static string TileCacheInfoFileName = "TilesCache.xml";
    }
}
