// Part of the stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Tasks launchers); not the real thing.
// A launcher hands the user over to another phone app; here Show records what would have opened,
// and the device prints it.
using System.Collections.Generic;

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// What the app has launched, oldest first (stand-in only: for the device and tests).
    /// </summary>
    public static class LaunchedTasks
    {
        public static readonly List<string> Items = new List<string>();
    }

    /// <summary>
    /// Opens a new e-mail in the phone's mail app.
    /// </summary>
    public sealed class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            LaunchedTasks.Items.Add("E-mail to " + this.To + ": " + this.Subject + " / " + this.Body);
        }
    }

    /// <summary>
    /// Opens the app's page in the Marketplace, where it can be bought.
    /// </summary>
    public sealed class MarketplaceDetailTask
    {
        public void Show()
        {
            LaunchedTasks.Items.Add("Marketplace details of this app");
        }
    }

    /// <summary>
    /// Opens the Marketplace page where the user rates and reviews the app.
    /// </summary>
    public sealed class MarketplaceReviewTask
    {
        public void Show()
        {
            LaunchedTasks.Items.Add("Marketplace review of this app");
        }
    }
}
