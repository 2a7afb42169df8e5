// Stand-in for the Tasks synchronization web service and the Exchange server behind it: a SOAP
// endpoint (basicHttpBinding) for the app's generated TaskSyncronizationServiceClient, bound to the
// address that the app's ServiceReferences.ClientConfig names, over one mailbox of tasks per account
// (its e-mail address) kept in a JSON file. The file is read on each call and written after each
// change, so tasks can be added, edited or removed there "from Outlook" while the service runs: a task
// added without an Id gets one, an edit sets the task's LastModifiedDate to the time the service
// sees it, a removal leaves a tombstone. A "Password" written into an account's mailbox makes the
// service refuse the others.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SoapCore;
using SynchronizationModels.Outlook;
using Telerik.WindowsPhone.Tasks.Models3;

namespace SyncService
{
    public class Program
    {
        /// <summary>
        /// Arguments: the mailbox file, and the app's ServiceReferences.ClientConfig (by default the
        /// one in the app's source, from the repository's root).
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: SyncService <mailbox.json> [ServiceReferences.ClientConfig]");
                return 1;
            }

            string configPath = args.Length > 1 ? args[1] : "Tasks/src/WindowsPhone/Tasks/ServiceReferences.ClientConfig";
            Uri address = new Uri((string)XDocument.Load(configPath).Descendants("endpoint").First().Attribute("address"));

            Start(args[0], address).WaitForShutdown();
            return 0;
        }

        /// <summary>
        /// Starts the service at the address, over the mailbox file, and returns the running host.
        /// </summary>
        public static WebApplication Start(string mailboxPath, Uri address)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(address.GetLeftPart(UriPartial.Authority));
            builder.Services.AddSoapCore();
            builder.Services.AddSingleton<ITaskSyncronizationService>(new TaskSyncronizationService(mailboxPath));
            WebApplication app = builder.Build();
            // A WebApplication is also an endpoint route builder; the endpoint is plain middleware here.
            ((IApplicationBuilder)app).UseSoapEndpoint<ITaskSyncronizationService>(address.AbsolutePath, new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            app.Start();
            return app;
        }
    }

    public class TaskSyncronizationService : ITaskSyncronizationService
    {
        private readonly object fileLock = new object();
        private readonly string mailboxPath;
        private Dictionary<string, Mailbox> mailboxes;

        // The file as the service last read or wrote it, to tell what was changed in it by hand.
        private string seenText;

        public TaskSyncronizationService(string mailboxPath)
        {
            this.mailboxPath = mailboxPath;
            this.seenText = File.Exists(mailboxPath) ? File.ReadAllText(mailboxPath) : null;
        }

        public OutlookAuthorizationResult Outlook_AuthorizeUser(OutlookConnectionInfo connectionInfo)
        {
            lock (this.fileLock)
            {
                Mailbox mailbox;
                return this.Authorize(connectionInfo, out mailbox);
            }
        }

        public OutlookGetDataResult Outlook_GetServerChanges(OutlookConnectionInfo connectionInfo, string syncState)
        {
            lock (this.fileLock)
            {
                Mailbox mailbox;
                OutlookGetDataResult result = new OutlookGetDataResult();
                result.AuthorizationResult = this.Authorize(connectionInfo, out mailbox);
                result.OperationResult.IsOperationSuccess = result.AuthorizationResult.IsOperationSuccess;
                result.OperationResult.ErrorMessage = result.AuthorizationResult.ErrorMessage;
                if (mailbox != null)
                {
                    result.ChangeSet = mailbox.GetChanges(syncState);
                }

                return result;
            }
        }

        public OutlookUpdateDataResult Outlook_UpdateServerData(SynchronizationChangeset localChangeset, OutlookConnectionInfo connectionInfo)
        {
            lock (this.fileLock)
            {
                Mailbox mailbox;
                OutlookUpdateDataResult result = new OutlookUpdateDataResult();
                result.AuthorizationResult = this.Authorize(connectionInfo, out mailbox);
                result.OperationResult.IsOperationSuccess = result.AuthorizationResult.IsOperationSuccess;
                result.OperationResult.ErrorMessage = result.AuthorizationResult.ErrorMessage;
                result.ResolvedUrl = result.AuthorizationResult.ServerUri;
                if (mailbox != null)
                {
                    mailbox.ApplyChanges(localChangeset, result);
                    this.Save();
                }

                return result;
            }
        }

        /// <summary>
        /// Signs in to the account's mailbox, made empty on first use, and stamps what was changed
        /// in the file by hand. The mailbox is null when the connection info is incomplete or the
        /// password is not the mailbox's.
        /// </summary>
        private OutlookAuthorizationResult Authorize(OutlookConnectionInfo connectionInfo, out Mailbox mailbox)
        {
            OutlookAuthorizationResult result = new OutlookAuthorizationResult();
            mailbox = null;
            // The app's account page always fills these four.
            if (string.IsNullOrEmpty(connectionInfo.Email) || string.IsNullOrEmpty(connectionInfo.Username) || string.IsNullOrEmpty(connectionInfo.Password) || string.IsNullOrEmpty(connectionInfo.Domain))
            {
                result.AuthorizationStatus = AuthorizationStatus.UserCredentialsInvalid;
                result.ErrorMessage = "The e-mail address, user name, password and domain are all required.";
                return result;
            }

            string text = File.Exists(this.mailboxPath) ? File.ReadAllText(this.mailboxPath) : "{}";
            Dictionary<string, Mailbox> seenMailboxes = Read(this.seenText != null ? this.seenText : text);
            this.seenText = text;
            this.mailboxes = Read(text);
            Mailbox seen;
            bool isNew = !this.mailboxes.TryGetValue(connectionInfo.Email, out mailbox);
            if (isNew)
            {
                mailbox = new Mailbox();
                this.mailboxes.Add(connectionInfo.Email, mailbox);
            }

            if (mailbox.StampHandChanges(seenMailboxes.TryGetValue(connectionInfo.Email, out seen) ? seen : new Mailbox()) || isNew)
            {
                this.Save();
            }

            if (!string.IsNullOrEmpty(mailbox.Password) && mailbox.Password != connectionInfo.Password)
            {
                mailbox = null;
                result.AuthorizationStatus = AuthorizationStatus.UserCredentialsInvalid;
                result.ErrorMessage = "The user name or password is wrong.";
                return result;
            }

            // Without a server address, autodiscovery finds the server from the e-mail's domain.
            result.ServerUri = connectionInfo.ServerUri != null ? connectionInfo.ServerUri : new Uri((connectionInfo.RequireSSL ? "https://" : "http://") + connectionInfo.Email.Substring(connectionInfo.Email.IndexOf('@') + 1) + "/EWS/Exchange.asmx");
            result.ActiveTasksCount = mailbox.Tasks.Count(t => !t.IsCompleted);
            result.IsOperationSuccess = true;
            return result;
        }

        private static Dictionary<string, Mailbox> Read(string text)
        {
            return new Dictionary<string, Mailbox>(JsonSerializer.Deserialize<Dictionary<string, Mailbox>>(text), StringComparer.OrdinalIgnoreCase);
        }

        private void Save()
        {
            this.seenText = JsonSerializer.Serialize(this.mailboxes, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(this.mailboxPath, this.seenText);
        }
    }
}
