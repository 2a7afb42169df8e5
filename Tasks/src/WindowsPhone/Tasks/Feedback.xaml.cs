/*
 * Sends user feedback by email. Clicking the button with non-empty text opens the phone's email
 * composer to a fixed address, with the app version in the subject and the text as the body.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class Feedback : Controls.RadPhoneApplicationPage
    {
        public Feedback()
        {
            InitializeComponent();

            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, AppTitleLabel);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(FeedbackText.Text))
            {
                return;
            }

            Microsoft.Phone.Tasks.EmailComposeTask email = new Microsoft.Phone.Tasks.EmailComposeTask();
            email.To = "feedback@mail.example";
            email.Subject = "Tasks WP7 application feedback, version:" + ApplicationHelpers.VERSION;
            email.Body = FeedbackText.Text;

            // Show throws InvalidOperationException in some states, such as when another launcher
            // is already showing; it is swallowed so the page stays usable.
            try
            {
                email.Show();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
