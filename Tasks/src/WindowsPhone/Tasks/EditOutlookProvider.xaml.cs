/*
 * Lets the user create or edit an Outlook sync provider and check it against a synchronization web
 * service before going on to the provider list. OnNavigatedTo takes the provider from page state,
 * from a ProviderId query value, or creates a new one, and binds it as the DataContext.
 * OnNavigatedFrom writes any pending text-box edit into that provider and stores it in page state,
 * so coming back to the page resumes the same object. The sign-in button runs the field checks and
 * a duplicate check, then encrypts and saves the password and starts an asynchronous authorization
 * call. Its completion handler either stores the returned server address and navigates on, or
 * shows the error and reveals the advanced fields.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Telerik.WindowsPhone.Tasks.Models3;
using Telerik.WindowsPhone.Tasks.Controls;
using System.Text;
using Microsoft.Phone.Shell;
using Telerik.WindowsPhone.Tasks.SynchronizationService;


namespace Telerik.WindowsPhone.Tasks
{
    public partial class EditOutlookProvider : RadPhoneApplicationPage
    {
        /// <summary>
        /// The provider being edited: bound as DataContext, saved by the sign-in flow, and sent for
        /// authorization.
        /// </summary>
        private OutlookCloudTaskProvider provider;
        private IApplicationBar defaultApplicationBar;
        private ApplicationBarIconButton signInButton;

        public EditOutlookProvider()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // A text box's two-way binding writes back on focus loss, so without this the last
            // typed value could be missing from the provider stored below.
            this.EnsureBindingIsApplied();

            // State is a dictionary, and Add throws on an existing key, so a repeat visit
            // overwrites the entry instead.
            if (!this.State.ContainsKey("OutlookTaskProvider"))
            {
                this.State.Add("OutlookTaskProvider", this.provider);
            }
            else
            {
                this.State["OutlookTaskProvider"] = this.provider;
            }
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);
            // SetApplicationBar assigns a bar only when the page has none, so repeated
            // delayed-action calls keep the existing bar.
            this.SetApplicationBar();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // State is checked before the query string, so edits made before leaving the page are
            // kept instead of being reloaded from storage.
            if (this.State.ContainsKey("OutlookTaskProvider"))
            {
                provider = this.State["OutlookTaskProvider"] as OutlookCloudTaskProvider;
            }
            else
            {
                int id;
                // A missing ProviderId, or one that does not parse such as "abc", means a new
                // provider; "?ProviderId=7" loads provider 7 and the edit title.
                if (!this.NavigationContext.QueryString.ContainsKey("ProviderId") || !int.TryParse(this.NavigationContext.QueryString["ProviderId"], out id))
                {
                    provider = new OutlookCloudTaskProvider();
                    this.AppTitleLabel.Text = Strings.NewOutlookProviderPageTitle;
                }
                else
                {
                    provider = OutlookCloudTaskProvider.GetById(id);
                    this.AppTitleLabel.Text = Strings.EditOutlookProviderPageTitle;
                    // The password box is filled directly rather than through the DataContext;
                    // signInButton_Click reads it back from the box and encrypts it again.
                    this.PasswordField.Password = OutlookCloudTaskProvider.DecryptPassword(provider.ConnectionInfo.EncryptedPassword);
                }
            }

            this.DataContext = this.provider;
            base.OnNavigatedTo(e);
        }

        private void SetApplicationBar()
        {
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = this.GetDefaultApplicationBar();
            }
        }

        /// <summary>
        /// Builds the sign-in bar on the first call and returns the same bar afterwards.
        /// </summary>
        private IApplicationBar GetDefaultApplicationBar()
        {
            if (this.defaultApplicationBar == null)
            {
                this.defaultApplicationBar = new ApplicationBar();

                this.signInButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/check.png", UriKind.Relative)) { Text = Strings.SignInAppButtonText };
                this.signInButton.Click += this.signInButton_Click;
                this.defaultApplicationBar.Buttons.Add(this.signInButton);

                var cancelButton = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/cancel.png", UriKind.Relative)) { Text = Strings.CancelAppButtonText };
                cancelButton.Click += this.CancelButton_Click;
                this.defaultApplicationBar.Buttons.Add(cancelButton);

                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
                this.defaultApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
            }

            return this.defaultApplicationBar;
        }

        /// <summary>
        /// Goes back when the back stack has an entry; otherwise it opens the main page.
        /// </summary>
        private void NavigateToNextPage()
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                this.NavigationService.SafeNavigate(new Uri(@"/Views/MainPage.xaml", UriKind.Relative));
            }
        }

        private bool ValidateEmail()
        {
            string emailFieldText = this.Email.Text;
            // Only checks for non-empty text with an '@': "a@" passes and "user.example.com"
            // fails.
            if (string.IsNullOrEmpty(emailFieldText) || !emailFieldText.Contains("@"))
            {
                return false;
            }

            return true;
        }

        private void PopulateProviderConnectionInfoFromEmail(string email)
        {
            if (string.IsNullOrEmpty(this.Domain.Text) && !string.IsNullOrEmpty(email))
            {
                string[] parts = email.Split('@');
                if (parts.Length > 1)
                {
                    this.Domain.Text = parts[1];
                }
            }
        }

        private void EnsureBindingIsApplied()
        {
            object focusedElement = FocusManager.GetFocusedElement();
            // Only a focused TextBox is handled; a focused PasswordBox is not a TextBox, so
            // nothing is pushed for it here.
            if (focusedElement is TextBox)
            {
                BindingExpression expression = (focusedElement as TextBox).GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                {
                    expression.UpdateSource();
                }
            }
        }

        private void TryAuthorizeUser()
        {
            // Shows an indeterminate progress bar in the system tray; OnAuthorizationCompleted
            // hides it again.
            SystemTray.IsVisible = true;
            if (SystemTray.ProgressIndicator != null)
            {
                SystemTray.ProgressIndicator.IsIndeterminate = true;
                SystemTray.ProgressIndicator.IsVisible = true;
                SystemTray.ProgressIndicator.Text = Strings.ValidatingProviderMessage;
            }

            // The catch covers failures while the client is created or the call is started; errors
            // returned by the service arrive later in OnAuthorizationCompleted as e.Error.
            try
            {
                TaskSyncronizationServiceClient service = new TaskSyncronizationServiceClient();
                service.Outlook_AuthorizeUserCompleted += OnAuthorizationCompleted;
                // The service receives the decrypted connection info, not the stored encrypted
                // copy.
                service.Outlook_AuthorizeUserAsync(OutlookCloudTaskProvider.DecryptConnectionInfo(this.provider.ConnectionInfo));
            }
            catch (Exception ex)
            {
                string message = string.Format(Strings.FailConnectingToWebServiceMessage, ex.Message);
                RadMessageBox.Show(Strings.FailConnectingToWebServiceMessageTitle, MessageBoxButtons.OK, message);
            }
        }

        private void OnAuthorizationCompleted(object sender, Outlook_AuthorizeUserCompletedEventArgs e)
        {
            // Progress is hidden first, whatever the outcome.
            SystemTray.IsVisible = false;
            if (SystemTray.ProgressIndicator != null)
            {
                SystemTray.ProgressIndicator.IsVisible = false;
            }

            // Result rethrows the stored error through RaiseExceptionIfNecessary, so it is read
            // only in the branch where Error is null.
            if (e.Error != null)
            {
                string messageText = string.Format(Strings.FailConnectingToWebServiceMessage, e.Error.Message);
                RadMessageBox.Show(Strings.FailConnectingToWebServiceMessageTitle, MessageBoxButtons.OK, messageText);
            }
            else
            {
                if (e.Result.IsOperationSuccess)
                {
                    // The address returned by the service replaces any address taken from the
                    // advanced field before the provider is saved.
                    this.provider.ConnectionInfo.ServerUri = e.Result.ServerUri;
                    this.provider.Save();
                    // Navigates forward to the provider list with the provider's id rather than
                    // going back.
                    this.NavigationService.SafeNavigate(new Uri(string.Format("/Views/SyncProvidersList.xaml?SyncProviderId={0}", this.provider.Id), UriKind.Relative));
                }
                else
                {
                    string errorText = OutlookCloudTaskProvider.GetUserErrorMessage(e.Result.AuthorizationStatus, e.Result.ErrorMessage);
                    RadMessageBox.Show(Strings.ProviderValidationFailedMessageTitle, MessageBoxButtons.OK, errorText);
                    // After a failed check the fields that are hidden by default are shown, so the
                    // user can adjust them.
                    this.ShowAdvancedDetails();
                }
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void signInButton_Click(object sender, EventArgs e)
        {
            this.EnsureBindingIsApplied();
            // Moving focus to the checkbox takes it off the text boxes, so their bindings commit
            // before the fields are read.
            this.SSLCheckbox.Focus();
            this.PopulateProviderConnectionInfoFromEmail(this.Email.Text);
            if (!this.ValidateFields())
            {
                return;
            }

            // When a matching provider already exists, OK undeletes and saves that one and opens
            // it in the list. The edits on this page are not saved in that case.
            OutlookCloudTaskProvider definedProvider = OutlookCloudTaskProvider.IsProviderAlreadyDefined(this.provider);
            if (definedProvider != null)
            {
                Action<MessageBoxClosedEventArgs> callback = delegate(MessageBoxClosedEventArgs result)
                {
                    if (result.Result != DialogResult.OK)
                    {
                        return;
                    }

                    definedProvider.IsDeleted = false;
                    definedProvider.Save();
                    this.NavigationService.SafeNavigate(new Uri(string.Format("/Views/SyncProvidersList.xaml?SyncProviderId={0}", definedProvider.Id), UriKind.Relative));
                };

                RadMessageBox.Show(Strings.ProviderAlreadyExistsMessageTitle, MessageBoxButtons.OKCancel, string.Format(Strings.ProviderAlreadyExistsMessage, this.Email.Text), action: callback);
                return;
            }

            // The password is encrypted with ProtectedData, with no extra entropy, and saved
            // before the network check, so it is stored even when the device is offline or
            // authorization later fails.
            this.provider.ConnectionInfo.EncryptedPassword = ProtectedData.Protect(Encoding.UTF8.GetBytes(this.PasswordField.Password), null);
            this.provider.Save();
            // Without a network the user only gets a message, and the provider stays saved as it
            // is.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                RadMessageBox.Show(Strings.NoInternetConnectionAvailableMessageTitle, MessageBoxButtons.OK, Strings.NoInternetConnectionAvailableMessage);
            }
            else
            {
                this.TryAuthorizeUser();
            }
        }

        /// <summary>
        /// Checks email, username, password and domain in that order, focuses the first failing
        /// field and stops there. The server address is optional.
        /// </summary>
        private bool ValidateFields()
        {
            if (!this.ValidateEmail())
            {
                this.Email.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(this.Username.Text))
            {
                this.Username.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(this.PasswordField.Password))
            {
                this.PasswordField.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(this.Domain.Text))
            {
                this.Domain.Focus();
                return false;
            }

            if (!string.IsNullOrEmpty(this.ServerUri.Text))
            {
                Uri url = null;
                string providerUrl = this.ServerUri.Text;
                if (!providerUrl.StartsWith("http://") && !providerUrl.StartsWith("https://"))
                {
                    providerUrl = "https://" + providerUrl;
                }

                if (!Uri.TryCreate(providerUrl, UriKind.Absolute, out url))
                {
                    this.ServerUri.Focus();
                    return false;
                }

                // Only an address that parses is stored; an empty field leaves the provider's
                // ServerUri unchanged.
                this.provider.ConnectionInfo.ServerUri = url;
            }

            return true;
        }

        private void ShowAdvancedOptions_Click(object sender, RoutedEventArgs e)
        {
            this.ShowAdvancedDetails();
        }

        private void ShowAdvancedDetails()
        {
            // Shows the advanced panel and hides the button that opens it, so the panel cannot be
            // opened twice.
            this.AdvancedDetails.Visibility = Visibility.Visible;
            this.MoreDetailsButton.Visibility = Visibility.Collapsed;
        }

        private void HelpServerUri_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Each help handler shows a fixed title and message for its field when the user taps
            // its help element.
            RadMessageBox.Show(Strings.OutlookProviderServerUriHelpMessageTitle, MessageBoxButtons.OK, Strings.OutlookProviderServerUriHelpMessage);
        }

        private void HelpDomain_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            RadMessageBox.Show(Strings.OutlookProviderDomainHelpMessageTitle, MessageBoxButtons.OK, Strings.OutlookProviderDomainHelpMessage);
        }

        private void HelpUsername_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            RadMessageBox.Show(Strings.OutlookProviderUsernameHelpMessageTitle, MessageBoxButtons.OK, Strings.OutlookProviderUsernameHelpMessage);
        }
    }
}
