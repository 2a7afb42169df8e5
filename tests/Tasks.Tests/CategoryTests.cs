/*
 * Drives the app through Phone.Run command scripts. It checks the returned screen text together
 * with the stored models, the launched e-mails and the pinned tiles. Every test starts from a
 * wiped phone, where ids start again at 1. Tasks are saved through StartTests.SaveTask and
 * settings through ApplicationSettings, with Phone.Restart when the app has to start over with
 * them. The tests cover creating and renaming a category, listing its tasks under the
 * completed-tasks setting, acting on checked tasks, and the two refused deletions.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Xunit;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// Categories, from the home page's categories list.
    /// </summary>
    public class CategoryTests
    {
        [Fact]
        public void CategoryIsMadeWithColourAndIconThenRenamed()
        {
            Phone.Start();
            // Tapping Save with an empty name keeps the edit page open, and focus moves to the
            // name box.
            string screen = Phone.Run("tap categories\ntap Create a new category\ntap Save");
            Assert.Contains("== /Views/EditCategory.xaml ==", screen);
            Assert.Equal("CategoryName", ((FrameworkElement)FocusManager.GetFocusedElement()).Name);

            // Colour index 2 and icon item 4 are stored as ids 3 and 5, one above the zero-based
            // positions picked.
            screen = Phone.Run("type CategoryName Garden\npick ColorPicker 2\nitem IconsList 4\ntap Save");
            // The new category is listed at position 8 with a task count of 0.
            Assert.Contains("8: Garden | 0", screen);
            TaskCategory garden = TaskCategory.GetByName("Garden");
            Assert.Equal(3, garden.ColorInfoId);
            Assert.Equal(5, garden.IconId);

            screen = Phone.Run("item Categories 8\ntap Edit\ntype CategoryName Yard\ntap Save");
            // List position 8 opens CategoryId 9, so list positions and ids differ by one here.
            Assert.Contains("== /Views/ViewCategory.xaml?CategoryId=9 ==\nYard", screen);
        }

        [Fact]
        public void CategoryTasksAreListedPerSettingThenCompletedDeletedSharedAndPinned()
        {
            Phone.Start();
            StartTests.SaveTask("Pay rent", 2, 0);
            StartTests.SaveTask("Call Bob", 2, 1);
            // Old bill is later listed as completed without ever being checked, so it is saved
            // already completed.
            StartTests.SaveTask("Old bill", 2, -1, 1);
            ApplicationSettings settings = ApplicationSettings.GetSettings();
            // With completed tasks hidden, only the two open tasks are listed, ordered by due
            // date: today, then tomorrow.
            settings.AreCompletedTasksListedInCategory = false;
            settings.Save();
            Phone.Restart();
            string screen = Phone.Run("tap categories\nitem Categories 0");
            Assert.Contains("[list CategoryTasks]\n  0: Pay rent | Due Today, 12:00\n  1: Call Bob | Due Tomorrow, 12:00\n[button ]", screen);

            // The setting changes without a restart. Going back and reopening the category lists
            // Old bill as completed, and Complete marks the checked Pay rent.
            settings.AreCompletedTasksListedInCategory = true;
            settings.Save();
            screen = Phone.Run("back\ntap categories\nitem Categories 0\ntap Select\ncheckitem CategoryTasks 0\ntap Complete");
            Assert.Contains("0: Pay rent | Completed on ", screen);
            Assert.Contains("2: Old bill | Completed on ", screen);

            // The second task saved has id 2. Answering no leaves it stored, and the same
            // selection is then deleted with yes.
            Phone.Run("tap Select\ncheckitem CategoryTasks 1\ntap Delete\nanswer no");
            Assert.NotNull(Task.GetById(2));
            screen = Phone.Run("tap Delete\nanswer yes");
            Assert.Null(Task.GetById(2));
            Assert.DoesNotContain("Call Bob", screen);

            // After the delete, list position 1 is Old bill. The first e-mail starts with that
            // task, and the second carries the category's task list.
            Phone.Run("tap Select\ncheckitem CategoryTasks 1\ntap Share\ntap Share\ntap Pin");
            Assert.StartsWith("E-mail to : Tasks Application: category [Personal] export / ******************\nOld bill", LaunchedTasks.Items[0]);
            Assert.StartsWith("E-mail to : Tasks Application: category [Personal] export / Tasks for category: Personal\n", LaunchedTasks.Items[1]);
            // The pinned tile opens the category with CategoryId 2 and carries its own ident.
            Assert.Contains(ShellTile.ActiveTiles, t => t.NavigationUri.ToString() == "/Views/ViewCategory.xaml?CategoryId=2&ident=TelerikTasks_Category_2");
        }

        [Fact]
        public void DeletingIsConfirmedAndRefusedForTheDefaultAndTheLastCategory()
        {
            Phone.Start();
            // Position 0 is the default category, and deleting it is refused with a message box.
            string screen = Phone.Run("tap categories\nitem Categories 0\ntap Delete");
            Assert.Contains("[message box] Unable to delete the default category: You can not delete the default category. (ok)", screen);

            // Position 1 is CategoryId 2. Once deletion is confirmed, the app returns to the main
            // page and the category is gone from the store.
            screen = Phone.Run("answer ok\nback\ntap categories\nitem Categories 1\ntap Delete\nanswer yes");
            Assert.Contains("== /Views/MainPage.xaml ==", screen);
            Assert.Null(TaskCategory.GetById(2));

            // Categories are deleted through the model, leaving only id 3, and a restart then
            // shows that single category. Deleting it is refused as the last one.
            foreach (TaskCategory category in TaskCategory.GetAll().Where(c => c.Id != 3).ToList())
            {
                category.Delete();
            }

            Phone.Restart();
            screen = Phone.Run("tap categories\nitem Categories 0\ntap Delete");
            Assert.Contains("[message box] Unable to delete the last category: Unable to delete the last category. (ok)", screen);
        }
    }
}
