/*
 * Tests the tile-updating background agent. Each test prepares a tile cache file in isolated
 * storage, runs the scheduled agents, and then checks the main tile and the task tiles. The
 * constructor clears the tiles and scheduled actions, registers ScheduledAgent with the periodic
 * task, and deletes any cache file left by an earlier test, so a test sees only the cache it
 * writes itself. WriteCache writes that file in the XML form the agent reads. The last test calls
 * TileInfo.CreateShellTileData directly, without running the agent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;
using LiveTilesUpdateAgent;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Xunit;

namespace Tasks.Tests
{
    /// <summary>
    /// The phone runs the background agent for the "UpdateTiles" periodic task.
    /// </summary>
    public class BackgroundAgentTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this runs before each one. These tests
        /// never call Phone.Start, so the constructor alone wipes what the tests share.
        /// </summary>
        public BackgroundAgentTests()
        {
            ShellTile.Reset();
            ScheduledActionService.Reset();
            ScheduledActionService.AgentType = typeof(ScheduledAgent);
            // The task is added under the shared periodic task name, which lets Find return it
            // with its LastExitReason after the agents run.
            ScheduledActionService.Add(new PeriodicTask(BackgroundAgentsInfo.PeriodicTaskName));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The isolated store outlives a test, so an old cache here would feed the agent
                // entries the test never wrote.
                if (store.FileExists(BackgroundAgentsInfo.TileCacheInfoFileName))
                {
                    store.DeleteFile(BackgroundAgentsInfo.TileCacheInfoFileName);
                }
            }
        }

        private static ShellTile MainTile
        {
            // The main tile is the one whose navigation URI is "/". First throws if no tile
            // matches, which fails the test instead of returning null.
            get { return ShellTile.ActiveTiles.First(t => t.NavigationUri.ToString() == "/"); }
        }

        private static void WriteCache(params TileInfo[] infos)
        {
            // Written as ApplicationHelpers writes it.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile(BackgroundAgentsInfo.TileCacheInfoFileName, FileMode.Create))
            {
                // The serializer's root type must match the one the reader deserializes, so the
                // params array is turned into a List<TileInfo> first.
                new XmlSerializer(typeof(List<TileInfo>)).Serialize(stream, infos.ToList());
            }
        }

        [Fact]
        public void TodaysEntryGoesOnTheMainTile()
        {
            // Yesterday's entry (1 today, 0 overdue) must be ignored and today's entry (3 and 4)
            // shown.
            WriteCache(
                new TileInfo { Date = DateTime.Now.Date.AddDays(-1), TodayTasksCount = 1, OverdueTasksCount = 0 },
                new TileInfo { Date = DateTime.Now.Date, TodayTasksCount = 3, OverdueTasksCount = 4 });

            ScheduledActionService.RunAgents();

            // The back content is built only from today's entry: "3 Today Tasks" and "4 Overdue
            // Tasks" on two lines.
            Assert.Equal("3 Today Tasks\n4 Overdue Tasks", MainTile.Data.BackContent);
            Assert.Equal(AgentExitReason.Completed, ((ScheduledTask)ScheduledActionService.Find(BackgroundAgentsInfo.PeriodicTaskName)).LastExitReason);
        }

        [Fact]
        public void TileIsLeftAsItWasWithoutTodaysEntryOrCache()
        {
            // First case: with no cache file at all, the agent leaves the front image as it was.
            Uri before = MainTile.Data.BackgroundImage;
            ScheduledActionService.RunAgents();
            Assert.Equal(before, MainTile.Data.BackgroundImage);

            // Second case: a cache holding only tomorrow's entry gives no today entry, so the
            // image stays and no back content is set.
            WriteCache(new TileInfo { Date = DateTime.Now.Date.AddDays(1), TodayTasksCount = 2 });
            ScheduledActionService.RunAgents();
            Assert.Equal(before, MainTile.Data.BackgroundImage);
            Assert.Null(MainTile.Data.BackContent);
        }

        [Fact]
        public void PastDueTaskTileGetsItsOverdueImage()
        {
            // Both task tiles start with the same image of their own. The first is due yesterday
            // and the second is due today.
            Uri own = new Uri("isostore:/Shared/ShellContent/a.jpg");
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            ShellTile.Create(new Uri("/Views/ViewTask.xaml?TaskId=1&DueDate=" + yesterday + "&ident=TelerikTasks_Task_1", UriKind.Relative), new StandardTileData { BackgroundImage = own });
            ShellTile.Create(new Uri("/Views/ViewTask.xaml?TaskId=2&DueDate=" + today + "&ident=TelerikTasks_Task_2", UriKind.Relative), new StandardTileData { BackgroundImage = own });

            ScheduledActionService.RunAgents();

            // The past-due tile gets an image named after its ident with "_overdue.jpg", under the
            // shared shell content folder.
            Assert.Equal("isostore:/Shared/ShellContent/TelerikTasks_Task_1_overdue.jpg", ShellTile.ActiveTiles.Single(t => t.NavigationUri.ToString().Contains("TaskId=1")).Data.BackgroundImage.ToString());
            // A task due today is not past due, so its tile keeps the image it was created with.
            Assert.Equal(own, ShellTile.ActiveTiles.Single(t => t.NavigationUri.ToString().Contains("TaskId=2")).Data.BackgroundImage);
        }

        [Fact]
        public void FrontImageFollowsTheTaskCount()
        {
            // Zero tasks gives noToDo.png, 9 today tasks gives 9.png, and 5 today with 5 overdue
            // gives many.png.
            Assert.Equal("/Images/Tiles/noToDo.png", new TileInfo().CreateShellTileData().BackgroundImage.ToString());
            Assert.Equal("/Images/Tiles/9.png", new TileInfo { TodayTasksCount = 9 }.CreateShellTileData().BackgroundImage.ToString());
            Assert.Equal("/Images/Tiles/many.png", new TileInfo { TodayTasksCount = 5, OverdueTasksCount = 5 }.CreateShellTileData().BackgroundImage.ToString());
        }
    }
}
