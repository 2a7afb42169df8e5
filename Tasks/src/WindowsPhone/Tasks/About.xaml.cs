/*
 * Code-behind for the About page. It makes the title label the header for the slide continuum
 * animation and shows the version text once the page has loaded. It also opens the feedback page
 * or the store review task.
 */
using Microsoft.Phone.Tasks;
using System;
using System.Windows;
using Telerik.WindowsPhone.Tasks.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class About : RadPhoneApplicationPage
    {
        public About()
        {
            this.InitializeComponent();
            // Registers AppTitleLabel as the header element the page transition animation uses.
            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.AppTitleLabel);
            this.Loaded += new RoutedEventHandler(About_Loaded);
        }

        private void About_Loaded(object sender, RoutedEventArgs e)
        {
            this.VersionText.Text = "Version: " + ApplicationHelpers.VERSION;
        }

        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.SafeNavigate(new Uri("/Views/Feedback.xaml", UriKind.Relative));
        }

        private void MarketPlaceReview_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask marketPlaceReviewTask = new MarketplaceReviewTask();
            // An InvalidOperationException from Show is caught and ignored, so a failed launch
            // leaves the user on this page.
            try
            {
                marketPlaceReviewTask.Show();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
