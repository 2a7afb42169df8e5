/*
 * Tests Outlook accounts and two-way sync end to end against a sync service. The service is
 * started at the endpoint address from the app's client config and reads and writes a JSON mailbox
 * file of its own. A test sets up the remote side with WriteMailbox, drives the phone with
 * commands, and then checks both the local database and the mailbox file. The constructor starts
 * the service and clears the sync-in-progress flag, and Dispose stops the service and deletes the
 * file. Say returns only what one batch of commands printed, so message boxes from earlier steps
 * do not match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Phone.Scheduler;
using SyncService;
using SynchronizationModels;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Xunit;
using Task = Telerik.WindowsPhone.Tasks.Models3.Task;

namespace Tasks.Tests
{
    /// <summary>
    /// Outlook accounts and two-way sync, against the sync service stand-in, which
    /// each test starts at the address that the app's ServiceReferences.ClientConfig names, over a
    /// mailbox file of its own.
    /// </summary>
    public class SyncTests : IDisposable
    {
        private const string Email = "joe@example.com";

        /// <summary>
        /// Commands that open the new-account form from the home pivot. Tests append the form
        /// entries after them.
        /// </summary>
        private const string NewAccount = "pick HomePivot 3\ntap sync accounts\ntap Create a new synchronization service\n";

        /// <summary>
        /// Each test instance gets a fresh file name, so tests never share a mailbox.
        /// </summary>
        private readonly string mailboxPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");

        /// <summary>
        /// Null once StopService has run. Tests stop the service to make the server unreachable,
        /// and Dispose then skips the stop.
        /// </summary>
        private WebApplication service;

        public SyncTests()
        {
            // The endpoint address the app was built with. The service listens there so that the
            // app's calls reach it.
            XElement endpoint = XDocument.Load(typeof(App).Assembly.GetManifestResourceStream("/ServiceReferences.ClientConfig")).Descendants("endpoint").First();
            // Started and stopped off this thread, whose context is the phone's dispatcher, which
            // runs only while the device pumps it.
            this.service = System.Threading.Tasks.Task.Run(delegate { return Program.Start(this.mailboxPath, new Uri((string)endpoint.Attribute("address"))); }).Result;
            // A sync that an earlier test's app left running would keep this test's from starting.
            SynchronizationManager.IsSyncInProgress = false;
        }

        public void Dispose()
        {
            this.StopService();
            File.Delete(this.mailboxPath);
        }

        [Fact]
        public void AccountIsAddedOnEditOutlookProviderAndSyncedAtOnce()
        {
            Phone.Start();
            this.WriteMailbox(new Mailbox { Tasks = { new OutlookTask { Name = "Call the plumber" } } });
            // Deleted before there was an account: Outlook never had it, so nothing is sent for it.
            StartTests.SaveTask("Scrap", 1, 0).Delete(true);

            // An e-mail without an @ fails validation and focus returns to Email. Each later step
            // fixes one field, and focus then moves to the next one that fails.
            Phone.Run(NewAccount + "type Email joe.example.com\ntype Username joe\ntap Sync");
            Assert.Equal("Email", ((FrameworkElement)FocusManager.GetFocusedElement()).Name);
            Phone.Run("type Email " + Email + "\ntype Username\ntap Sync");
            Assert.Equal("Username", ((FrameworkElement)FocusManager.GetFocusedElement()).Name);
            Phone.Run("type Username joe\ntap Sync");
            Assert.Equal("PasswordField", ((FrameworkElement)FocusManager.GetFocusedElement()).Name);
            // Failed validation saves no account.
            Assert.Empty(OutlookCloudTaskProvider.GetAll().Cast<object>());

            // No message box means sign-in and the first sync both succeeded. wait 3 gives the
            // asynchronous calls time to finish.
            Assert.DoesNotContain("[message box]", Say("type PasswordField secret\ntap more details\ntype ServerUri mail.example.com\ntap Sync\nwait 3"));
            string screen = Phone.Run(string.Empty);

            OutlookCloudTaskProvider provider = OutlookCloudTaskProvider.GetAll().Cast<OutlookCloudTaskProvider>().Single();
            Assert.Contains("== /Views/SyncProvidersList.xaml?SyncProviderId=" + provider.Id + " ==", screen);
            Assert.Contains("0: Outlook | " + Email, screen);
            // The domain is taken from the part of the e-mail after the @. The typed host becomes
            // an https URI with a trailing slash.
            Assert.Equal("example.com", provider.ConnectionInfo.Domain);
            Assert.Equal(new Uri("https://mail.example.com/"), provider.ConnectionInfo.ServerUri);
            // Only the encrypted password is stored, and DecryptPassword recovers the typed value
            // from it.
            Assert.Null(provider.ConnectionInfo.Password);
            Assert.Equal("secret", OutlookCloudTaskProvider.DecryptPassword(provider.ConnectionInfo.EncryptedPassword));
            // The first sync created a local task, and the mapper links it to the remote task's
            // id.
            Assert.Equal("Call the plumber", Task.GetById(TaskMapper.GetLocalIdForRemoteId(provider.Id, this.ReadMailbox().Tasks[0].Id)).Name);

            // Back from the list, after a look at the account, goes home.
            Assert.Contains("== /Views/MainPage.xaml ==", Phone.Run("item ProvidersList 0\ntap Cancel\nback"));
        }

        [Fact]
        public void SignInIsRefusedUnreachableOrOfferedBack()
        {
            Phone.Start();
            // The mailbox has a password set, so the service refuses any other password.
            this.WriteMailbox(new Mailbox { Password = "secret" });

            string said = Say(NewAccount + "type Email " + Email + "\ntype Username joe\ntype PasswordField wrong\ntap Sync\nwait 3");
            Assert.Contains("[message box] Validation failed?: Authorization failed while attempting to connect to remote server.", said);
            // The domain is filled in even though sign-in failed.
            Assert.Contains("[text box Domain] example.com", said);

            // The account is kept even so; signed in, then deleted, it is offered back.
            said = Say("answer ok\ntype PasswordField secret\ntap Sync\nwait 3\npick ProvidersList 0\ntap Delete\nanswer yes");
            Assert.Contains("[message box] Are you sure?", said);
            Assert.DoesNotContain("0: Outlook", Phone.Run(string.Empty));
            said = Say("tap Create a new synchronization service\ntype Email " + Email + "\ntype Username joe\ntype PasswordField secret\ntap Sync\nanswer ok\nwait 3");
            // An account is added again for an e-mail whose account was deleted. The app offers
            // the deleted one back, and answering ok restores it without making a second account.
            Assert.Contains("[message box] Duplicate provider?", said);
            Assert.Contains("0: Outlook | " + Email, Phone.Run(string.Empty));
            Assert.Single(OutlookCloudTaskProvider.GetAll().Cast<object>());

            // With the service stopped, a new account cannot reach the server.
            this.StopService();
            said = Say("tap Create a new synchronization service\ntype Email ann@example.com\ntype Username ann\ntype PasswordField secret\ntap Sync\nwait 3");
            Assert.Contains("[message box] Unable to connect to remote server?", said);
        }

        [Fact]
        public void DeleteRemovesOnlyTheSelectedAccount()
        {
            Phone.Start();
            OutlookCloudTaskProvider joe = AddAccount("secret");
            OutlookCloudTaskProvider ann = AddAccount("secret");
            // Both accounts start with the same e-mail, so the second is changed to tell them
            // apart in the list.
            ann.ConnectionInfo.Email = "ann@example.com";
            ann.Save();

            // Index 1 is the second account, the one whose e-mail was changed.
            string said = Say("pick HomePivot 3\ntap sync accounts\npick ProvidersList 1\ntap Delete");
            Assert.Contains("[message box] Are you sure?: You are about to delete Outlook. Are you sure", said);
            Assert.Contains("[list ProvidersList]\n  0: Outlook | " + Email + "\n[button", Phone.Run("answer yes"));
            // The first account is still stored and is not flagged as deleted.
            Assert.False(OutlookCloudTaskProvider.GetById(joe.Id).IsDeleted);
        }

        [Fact]
        public void TasksAndDeletionsGoBothWaysAndLaterEditsWin()
        {
            Phone.Start();
            // Three remote tasks: one with a category the phone lacks and a reminder, one
            // completed with an empty category, and one that is deleted later.
            this.WriteMailbox(new Mailbox { Tasks = { new OutlookTask { Name = "Call the plumber", CategoryName = "Home repairs", ReminderDate = DateTime.Now.AddDays(1) }, new OutlookTask { Name = "Buy stamps", CategoryName = string.Empty, IsCompleted = true, CompletionDate = DateTime.Today.AddDays(-2) }, new OutlookTask { Name = "Post the letter" } } });
            OutlookCloudTaskProvider provider = AddAccount("secret");
            // A completed local task with no remote id yet. The sync should add it as the fourth
            // remote task.
            Task made = new Task { Name = "Water the plants", CategoryId = TaskCategory.GetAll().First().Id, IsCompleted = true, CompletionDate = DateTime.Today.AddDays(-1) };
            made.Save();

            Phone.Run("pick HomePivot 3\ntap sync accounts\ntap Sync\nwait 3");

            Mailbox mailbox = this.ReadMailbox();
            Task plumber = LocalTask(provider, mailbox.Tasks[0]);
            Task stamps = LocalTask(provider, mailbox.Tasks[1]);
            // The unknown category name is created on the phone. The empty one falls to the first
            // category.
            Assert.Equal(TaskCategory.GetByName("Home repairs").Id, plumber.CategoryId);
            // The remote reminder date schedules a reminder on the phone.
            Assert.NotNull(ScheduledActionService.Find(plumber.ReminderIdentificator));
            Assert.Equal(TaskCategory.GetAll().First().Id, stamps.CategoryId);
            Assert.Equal(DateTime.Today.AddDays(-2), stamps.CompletionDate);
            Assert.Equal("Water the plants", mailbox.Tasks[3].Name);
            Assert.Equal(DateTime.Today.AddDays(-1), mailbox.Tasks[3].CompletionDate);
            // The mapper links the local id to the id that the remote side assigned.
            Assert.Equal(TaskMapper.GetRemoteIdForLocalId(provider.Id, made.Id), mailbox.Tasks[3].Id);

            // Outlook edits the stamps, then the phone; the phone edits the plumber, then Outlook
            // (an edit by hand takes the time the service sees it) and deletes the letter.
            mailbox.Tasks[1].Name = "Buy stamps in Outlook";
            // Stamped explicitly so this edit counts as earlier than the phone's save that
            // follows, which should win.
            mailbox.Tasks[1].LastModifiedDate = DateTime.Now;
            this.WriteMailbox(mailbox);
            stamps.Name = "Buy stamps on the phone";
            stamps.Save();
            plumber.Notes = "edited on the phone";
            plumber.Save();
            // Looked up before RemoveAt, because after that the remote task is gone from the list.
            int letterId = LocalTask(provider, mailbox.Tasks[2]).Id;
            mailbox.Tasks[0].Name = "Call the plumber in Outlook";
            mailbox.Tasks.RemoveAt(2);
            this.WriteMailbox(mailbox);

            Phone.Run("tap Sync\nwait 3");

            mailbox = this.ReadMailbox();
            // The plumber's Outlook edit is seen after the phone's save, so it wins.
            Assert.Equal("Call the plumber in Outlook", Task.GetById(plumber.Id).Name);
            Assert.Equal("Buy stamps on the phone", mailbox.Tasks[1].Name);
            Assert.Equal("Buy stamps on the phone", Task.GetById(stamps.Id).Name);
            // The letter deleted in Outlook is deleted on the phone too.
            Assert.Null(Task.GetById(letterId));

            // Deleting a task on the phone syncs it away at once.
            Phone.Run("back\npick HomePivot 1\ntap Home repairs\ntap Select\ncheckitem CategoryTasks 0\ntap Delete\nanswer yes\nwait 3");

            mailbox = this.ReadMailbox();
            Assert.DoesNotContain(mailbox.Tasks, t => t.Name == "Call the plumber in Outlook");
            // The service records the removal in DeletedTasks under the remote id that the mapper
            // holds.
            Assert.Contains(mailbox.DeletedTasks, d => d.Id == TaskMapper.GetRemoteIdForLocalId(provider.Id, plumber.Id));
        }

        [Fact]
        public void FailedSyncShowsItsMessageAndLetsTheNextOneStart()
        {
            Phone.Start();
            this.WriteMailbox(new Mailbox { Password = "secret" });
            OutlookCloudTaskProvider provider = AddAccount("secret");

            // A password that no longer decrypts fails the call before it starts.
            provider.ConnectionInfo.EncryptedPassword = new byte[40];
            // Saved so that the next sync reads the bytes that cannot be decrypted.
            provider.Save();
            string said = Say("tap Sync");
            Assert.Contains("[message box] Synchronization failed: Unable to connect to remote server.", said);
            // No progress tray is left showing after the failure.
            Assert.DoesNotContain("[tray]", Phone.Run(string.Empty));

            // This time the password decrypts but is wrong, so the call reaches the server and is
            // refused there.
            provider.ConnectionInfo.EncryptedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes("wrong"), null);
            provider.Save();
            said = Say("tap Sync\nwait 3");
            Assert.Contains("[message box] Synchronization failed: Authorization failed while attempting to connect to remote server.", said);

            this.StopService();
            said = Say("tap Sync\nwait 3");
            Assert.Contains("[message box] Synchronization failed: Unable to connect to remote server.", said);
            // The flag is cleared after each failure, so the next sync can start.
            Assert.False(SynchronizationManager.IsSyncInProgress);
        }

        /// <summary>
        /// Runs the commands and returns all that the device printed meanwhile, the message boxes
        /// that waited for an answer included.
        /// </summary>
        private static string Say(string commands)
        {
            // Output keeps growing over a test, so its length before the commands marks where this
            // batch's text begins.
            int start = Phone.Output.ToString().Length;
            Phone.Run(commands);
            return Phone.Output.ToString().Substring(start);
        }

        private static OutlookCloudTaskProvider AddAccount(string password)
        {
            OutlookCloudTaskProvider provider = new OutlookCloudTaskProvider();
            provider.ConnectionInfo.Email = Email;
            provider.ConnectionInfo.Username = "joe";
            provider.ConnectionInfo.Domain = "example.com";
            // Encrypted with ProtectedData and no extra entropy, in the form the app decrypts.
            provider.ConnectionInfo.EncryptedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null);
            provider.Save();
            return provider;
        }

        private static Task LocalTask(OutlookCloudTaskProvider provider, OutlookTask remote)
        {
            return Task.GetById(TaskMapper.GetLocalIdForRemoteId(provider.Id, remote.Id));
        }

        private Mailbox ReadMailbox()
        {
            // The file holds a dictionary keyed by account e-mail. Only this fixture's e-mail is
            // read.
            return JsonSerializer.Deserialize<Dictionary<string, Mailbox>>(File.ReadAllText(this.mailboxPath))[Email];
        }

        private void WriteMailbox(Mailbox mailbox)
        {
            // Replaces the whole file, so any other account's mailbox is dropped.
            File.WriteAllText(this.mailboxPath, JsonSerializer.Serialize(new Dictionary<string, Mailbox> { { Email, mailbox } }));
        }

        private void StopService()
        {
            if (this.service != null)
            {
                // Run off this thread, as in the constructor. Wait blocks until the server has
                // stopped, so later calls find it unreachable.
                System.Threading.Tasks.Task.Run(delegate { return this.service.StopAsync(); }).Wait();
                ((IDisposable)this.service).Dispose();
                // Cleared so that a second call, such as the one from Dispose after a test stopped
                // the service, does nothing.
                this.service = null;
            }
        }
    }
}
