using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Tasks;

namespace Telerik.WindowsPhone.Tasks.Utils
{
    /// <summary>
    /// Keeps the report of an unhandled exception in isolated storage, so that the next start can
    /// offer to e-mail it.
    /// </summary>
    public static class LittleWatson
    {
        private const string Filename = "LittleWatson.txt";

        /// <summary>
        /// Saves the exception with the phone's details; a later report replaces an earlier one.
        /// </summary>
        public static void ReportException(Exception ex, string extra)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    SafeDeleteFile(store);
                    using (TextWriter output = new StreamWriter(store.CreateFile(Filename)))
                    {
                        output.WriteLine("Version: " + ApplicationHelpers.VERSION);
                        foreach (KeyValuePair<string, string> info in App.PhoneTheme())
                        {
                            output.WriteLine(info.Key + ": " + info.Value);
                        }

                        output.WriteLine(extra);
                        output.WriteLine(ex.Message);
                        output.WriteLine(ex.StackTrace);
                    }
                }
            }
            catch (Exception)
            {
                // The report is best effort: failing to write it must not hide the original crash.
            }
        }

        /// <summary>
        /// Offers to e-mail the saved report, then removes it whatever the answer.
        /// </summary>
        public static void CheckForPreviousException()
        {
            string contents = null;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(Filename))
                {
                    using (TextReader reader = new StreamReader(store.OpenFile(Filename, FileMode.Open, FileAccess.Read)))
                    {
                        contents = reader.ReadToEnd();
                    }

                    SafeDeleteFile(store);
                }
            }

            if (contents != null)
            {
                if (MessageBox.Show("A problem occurred the last time you ran this application. Would you like to send an email to report it?", "Problem Report", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    EmailComposeTask email = new EmailComposeTask();
                    email.To = "feedback@mail.example";
                    email.Subject = "Tasks WP7 application auto-generated problem report";
                    email.Body = contents;
                    email.Show();
                }
            }
        }

        private static void SafeDeleteFile(IsolatedStorageFile store)
        {
            if (store.FileExists(Filename))
            {
                store.DeleteFile(Filename);
            }
        }
    }
}
