/*
 * Code-behind for a page with a feedback link and a store review link. It also registers the app
 * title as the header element for the slide-continuum page animation.
 */
using System;
using System.Windows;
using Microsoft.Phone.Tasks;
using Telerik.WindowsPhone.Tasks.Controls;
using Telerik.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class WhatIsNew : RadPhoneApplicationPage
    {
        public WhatIsNew()
        {
            InitializeComponent();
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.AppTitleLabel);
        }

        void Feedback_Click(object sender, RoutedEventArgs e)
        {
            // Navigates to the feedback page with a relative URI.
            this.NavigationService.SafeNavigate(new Uri("/Views/Feedback.xaml", UriKind.Relative));
        }

        void MarketPlaceReview_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();

            // If the store review task cannot be shown, the InvalidOperationException is swallowed
            // and the page stays as it is.
            try
            {
                marketplaceReviewTask.Show();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
