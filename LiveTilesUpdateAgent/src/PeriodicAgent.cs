/*
 * Refreshes the app's Start-screen tiles from a background agent. The main tile takes the day's
 * counts from a cached XML list of TileInfo entries. Each secondary tile whose URI carries a
 * DueDate before today is switched to its overdue image. Values such as DueDate and ident are read
 * straight out of each tile's NavigationUri string. RemoveCurrentAgent unregisters the periodic
 * task by the shared name in BackgroundAgentsInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Scheduler;
using System.Xml.Serialization;
using Microsoft.Phone.Shell;

namespace LiveTilesUpdateAgent
{
    public static class PeriodicAgent
    {
        /// <summary>
        /// Reads the cached list and hands it to the list overload. If isolated storage throws
        /// IsolatedStorageException, for example while opening the cache file, it returns at once
        /// and the master tile keeps its current content.
        /// </summary>
        public static void UpdateMasterTile()
        {
            List<TileInfo> cachedTileInfoList = new List<TileInfo>();

            // read last cached tile infos
            try
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream rawStream = isolatedStorage.OpenFile(BackgroundAgentsInfo.TileCacheInfoFileName, FileMode.Open))
                    {
                        // The whole file is deserialized as List<TileInfo>, so its root must be
                        // that list's XML form.
                        XmlSerializer serializer = new XmlSerializer(typeof(List<TileInfo>));
                        cachedTileInfoList = (List<TileInfo>)serializer.Deserialize(rawStream);
                    }
                }
            }
            catch (IsolatedStorageException)
            {
                return;
            }

            // update master tile
            UpdateMasterTile(cachedTileInfoList);
        }

        /// <summary>
        /// Applies the first entry dated today; later entries for the same day are ignored, and
        /// with no match or an empty list the tile is left unchanged. Date is compared with
        /// DateTime.Now.Date, so an entry matches only if its time part is midnight.
        /// </summary>
        public static void UpdateMasterTile(List<TileInfo> tileInfoList)
        {
            // Get the application's main tile on the Start screen
            ShellTile masterTile = GetMasterTile();
            if (masterTile == null)
            {
                return;
            }

            foreach (TileInfo tileInfo in tileInfoList)
            {
                if (tileInfo.Date == DateTime.Now.Date)
                {
                    masterTile.Update(tileInfo.CreateShellTileData());
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first active tile whose NavigationUri is exactly "/", the address of the
        /// application's primary tile, or null if there is none.
        /// </summary>
        public static ShellTile GetMasterTile()
        {
            ShellTile masterTile = null;

            foreach (ShellTile shellTile in ShellTile.ActiveTiles)
            {
                string navigationUriToCheck = shellTile.NavigationUri.ToString();
                if (navigationUriToCheck == "/")
                {
                    masterTile = shellTile;
                    break;
                }
            }
            return masterTile;
        }

        public static void RemoveCurrentAgent()
        {
            // Find returns null when nothing is registered under the name, and the as cast also
            // yields null if that action isn't a PeriodicTask, so Remove runs only for a
            // registered periodic task.
            var task = ScheduledActionService.Find(BackgroundAgentsInfo.PeriodicTaskName) as PeriodicTask;
            if (task != null)
            {
                ScheduledActionService.Remove(BackgroundAgentsInfo.PeriodicTaskName);
            }
        }

        /// <summary>
        /// A tile counts as overdue only when its date is strictly before today, so a task due
        /// today keeps its image. Tiles are switched to the overdue image here but never switched
        /// back.
        /// </summary>
        internal static void UpdateSecondaryTiles()
        {
            foreach (ShellTile shellTile in ShellTile.ActiveTiles)
            {
                string navigationUri = shellTile.NavigationUri.ToString();
                // Contains is a substring test on the whole URI, not a check for a DueDate=
                // parameter; ParseExact throws if the value is absent or not in yyyy-MM-dd form.
                if (navigationUri.Contains("DueDate"))
                {
                    DateTime dueDate = GetDueDateFromTileUri(navigationUri);
                    if (dueDate.Date < DateTime.Now.Date)
                    {
                        UpdateTileToShowOverdueImage(shellTile);
                    }
                }
            }
        }

        private static void UpdateTileToShowOverdueImage(ShellTile tile)
        {
            // The app saves each task tile's overdue image beside its active one, named after the
            // tile's ident= value.
            string ident = GetQueryValue(tile.NavigationUri.ToString(), "ident");
            // Only BackgroundImage is set, so the tile's title, count and back side stay as they
            // were; local tile images have to sit under Shared/ShellContent in isolated storage.
            tile.Update(new StandardTileData
            {
                BackgroundImage = new Uri("isostore:/Shared/ShellContent/" + ident + "_overdue.jpg", UriKind.Absolute)
            });
        }

        private static DateTime GetDueDateFromTileUri(string tileUri)
        {
            // The app writes DueDate= in the culture-free form yyyy-MM-dd.
            return DateTime.ParseExact(GetQueryValue(tileUri, "DueDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the unescaped value of the first name=value pair, or null if none matches.
        /// Without a '?', IndexOf gives -1, so the whole string is scanned as the query. Matching
        /// on name + "=" keeps ident from matching identX=1. Example:
        /// "/Task.xaml?ident=a%20b&amp;DueDate=..." with name ident gives "a b".
        /// </summary>
        private static string GetQueryValue(string uri, string name)
        {
            string query = uri.Substring(uri.IndexOf('?') + 1);
            foreach (string pair in query.Split('&'))
            {
                if (pair.StartsWith(name + "="))
                {
                    return Uri.UnescapeDataString(pair.Substring(name.Length + 1));
                }
            }

            return null;
        }
    }
}
