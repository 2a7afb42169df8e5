/*
 * Checks that the settings page shows the stored ApplicationSettings and that each control writes
 * its change back at once. Stored reads a property by name through reflection on the object
 * GetSettings returns, which lets one loop cover every check box. The retention picker stores its
 * value immediately, but the purge of completed tasks waits until the message box is answered.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Xunit;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// The settings page shows and saves ApplicationSettings.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void EveryOptionIsShownFromAndSavedToTheSettings()
        {
            Phone.Start();
            Project house = new Project { Name = "House" };
            house.Save();
            // Old bill is saved completed, so it is what a zero retention time would purge.
            Task done = StartTests.SaveTask("Old bill", 1, -1, 1);
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            settings.ShowOverDueTasksOnHomePanorama = true;
            settings.DefaultReminderTime = TimeSpan.FromMinutes(90);
            settings.Save();

            string screen = Phone.Run("tap more\ntap settings");
            Assert.Contains("[picker CategoryPicker] To Do", screen);
            // A 90-minute reminder time is shown as today's date at 01:30.
            Assert.Contains("[picker DefaultReminder] " + DateTime.Now.Date.AddMinutes(90), screen);
            Assert.Contains("[x] ShowOverDueTasksOnHomePanorama", screen);
            Assert.Contains("[ ] IsLockOrientationEnabled", screen);

            // Each option saves itself: the stored value follows every single change.
            foreach (string option in new string[] { "AreCompletedTasksListedInCategory", "AreCompletedTasksListedInProject", "UnpinTileOnCompletion", "RePinNextTaskOccurrenceOnCompletion",
                "ShowOverDueTasksOnHomePanorama", "AreCategoriesDisplayedOnHomeScreen", "AreProjectsDisplayedOnHomeScreen", "IsLockOrientationEnabled", "IsRunUnderLockScreenIsEnabled" })
            {
                // Each box is read, checked, and read again. The stored value must differ,
                // whichever way it started.
                bool stored = Stored<bool>(option);
                Phone.Run("check " + option);
                Assert.NotEqual(stored, Stored<bool>(option));
            }

            // IsLockOrientationEnabled started unchecked and was checked by the loop, which leaves
            // the page portrait-only.
            Assert.Equal(SupportedPageOrientation.Portrait, ((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content).SupportedOrientations);
            Phone.Run("pick CategoryPicker 0");
            Assert.Equal("Business", TaskCategory.GetById(Stored<int>("DefaultCategoryId")).Name);
            Phone.Run("pick StatusPicker 0");
            Assert.Equal(ApplicationHelpers.PROJECT_STATUS_NOT_STARTED_ID, Stored<int>("DefaultProjectStatusId"));
            Phone.Run("pick ProjectPicker 1");
            Assert.Equal(house.Id, Stored<int?>("DefaultProjectId"));
            // 09:30 is stored as 570 minutes from midnight.
            Phone.Run("type DefaultReminder 09:30");
            Assert.Equal(TimeSpan.FromMinutes(570), Stored<TimeSpan>("DefaultReminderTime"));

            screen = Phone.Run("pick CompletedTasksRetentionPolicyPicker 0");
            Assert.Contains("[message box] Task auto delete due to retention policy?", screen);
            // Zero is stored as soon as it is picked, while the completed task stays until the
            // answer.
            Assert.Equal(TimeSpan.Zero, Stored<TimeSpan>("TimeToKeepCompletedTasks"));
            Assert.NotNull(Task.GetById(done.Id));
            Phone.Run("answer ok");
            Assert.Null(Task.GetById(done.Id));
        }

        private static T Stored<T>(string name)
        {
            // GetProperty returns null for a misspelled name, which throws here. The unboxing cast
            // needs the exact type, so DefaultProjectId is read as int?.
            return (T)typeof(ApplicationSettings).GetProperty(name).GetValue(ApplicationSettings.GetSettings());
        }
    }
}
