/*
 * Page for creating or editing a task category's name, color and icon. OnNavigatedTo picks the
 * category from saved page state, then from the CategoryId query value, and otherwise creates a
 * new one, then binds the page to it. The delayed-actions hook fills the color and icon pickers
 * and the application bar, and InitColors reads the category, so the category must already be set.
 * The picker handlers write each choice back into the category and rebind the preview. Leaving the
 * page flushes pending text and stores the category in page state, Save validates and persists it,
 * and Cancel just goes back.
 */
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Telerik.WindowsPhone.Tasks.Models3;
using Telerik.WindowsPhone.Tasks.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class EditCategory : RadPhoneApplicationPage
    {
        /// <summary>
        /// The category being edited; it is the page's DataContext and the target of both pickers,
        /// and only InitCategory assigns it.
        /// </summary>
        TaskCategory category;

        public EditCategory()
        {
            InitializeComponent();

            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.AppTitleLabel);
        }

        public override void OnExecuteDelayedActions(NavigationMode navigationMode)
        {
            base.OnExecuteDelayedActions(navigationMode);

            InitColors();
            InitIcons();
            InitApplicationBar();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            InitCategory();
            this.DataContext = this.category;

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            this.EnsureBindingIsApplied();

            // Stores the category under the key InitCategory checks first, so returning to the
            // page restores unsaved edits rather than reloading from the query string.
            if(!this.State.ContainsKey("Category"))
            {
                this.State.Add("Category", this.category);
            }else
            {
                this.State["Category"] = this.category;
            }
        }

        void InitApplicationBar()
        {
            // Stops a second save/cancel pair and duplicate menu items from being added if this
            // runs again.
            if (this.ApplicationBar.Buttons.Count > 0)
            {
                return;
            }

            var saveAppBarBtn = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/save.png", UriKind.Relative))
            {
                Text = Strings.SaveAppButtonText
            };
            saveAppBarBtn.Click += SaveButton_Click;

            this.ApplicationBar.Buttons.Add(saveAppBarBtn);

            var cancelAppBarBtn = new ApplicationBarIconButton(new Uri("/Images/ApplicationBarIcons/cancel.png", UriKind.Relative))
            {
                Text = Strings.CancelAppButtonText
            };
            cancelAppBarBtn.Click += CancelButton_Click;

            this.ApplicationBar.Buttons.Add(cancelAppBarBtn);

            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateSettingsMenuItem());
            this.ApplicationBar.MenuItems.Add(ApplicationHelpers.CreateFeedbackMenuItem());
        }

        void InitIcons()
        {
            const int numberOfIcons = 35;
            var iconsList = new List<Uri>();

            // The icons are img-1.png to img-35.png, and list position i-1 holds img-i, which
            // IconsList_SelectionChanged relies on when it maps an index back to an IconId.
            for(var i = 1; i <= numberOfIcons; i++)
            {
                iconsList.Add(new Uri("/Images/Categories/img-" + i + ".png", UriKind.Relative));
            }

            this.IconsList.ItemsSource = iconsList;
        }

        void InitColors()
        {
            this.ColorPicker.ItemsSource = CategoryColorInfo.ColorInfoCollection;
            this.ColorPicker.SelectedItem = CategoryColorInfo.GetById(this.category.ColorInfoId);
            // Removing the handler before adding it keeps a single subscription however many times
            // this runs.
            this.ColorPicker.SelectionChanged -= ColorPicker_SelectionChanged;
            this.ColorPicker.SelectionChanged += ColorPicker_SelectionChanged;
        }

        void InitCategory()
        {
            int categoryId = -1;

            // Page state takes priority over the query string, so a returning page keeps edits
            // that have not been saved.
            if(this.State.ContainsKey("Category"))
            {
                this.category = State["Category"] as TaskCategory;
                return;
            }

            // A missing or non-numeric CategoryId means a new category, while CategoryId=5, for
            // example, loads category 5 for editing.
            if (!this.NavigationContext.QueryString.ContainsKey("CategoryId") ||
                 !int.TryParse(this.NavigationContext.QueryString["CategoryId"],out categoryId))
            {
                this.category = new TaskCategory();

                this.AppTitleLabel.Text = Strings.NewCategoryPageTitle;
            }
            else
            {
                this.category = TaskCategory.GetById(categoryId);

                this.AppTitleLabel.Text = Strings.EditCategoryPageTitle;
            }
        }

        void SaveButton_Click(object sender, EventArgs e)
        {
            // Pushes text still in a focused box into the category before it is checked and saved.
            this.EnsureBindingIsApplied();

            if (!this.ValidateCategory())
            {
                return;
            }

            this.category.Save();

            this.NavigationService.GoBack();
        }

        void EnsureBindingIsApplied()
        {
            var focusedInput = FocusManager.GetFocusedElement();

            // A focused TextBox's two-way binding updates its source only when focus leaves the
            // box, and an application bar tap does not move focus, so the update is forced here.
            if (focusedInput is TextBox)
            {
                (focusedInput as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        bool ValidateCategory()
        {
            // A null or empty name blocks saving and moves focus to the name box.
            if (string.IsNullOrEmpty(this.category.Name))
            {
                this.CategoryName.Focus();

                return false;
            }

            return true;
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            this.NavigationService.GoBack();
        }

        void ColorPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events are ignored before a category exists and when the selection is
            // cleared.
            if (this.category == null || this.ColorPicker.SelectedItem == null)
            {
                return;
            }

            this.category.ColorInfoId = (this.ColorPicker.SelectedItem as CategoryColorInfo).Id;

            // Clearing the DataContext and then setting it again makes the preview's bindings read
            // the category anew, because assigning the same object alone is not a change.
            this.IconPreviewContainer.DataContext = null;

            this.IconPreviewContainer.DataContext = this.category;
        }

        void IconsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection cleared by InitIcons replacing the list keeps the chosen icon.
            if (this.IconsList.SelectedIndex < 0)
            {
                return;
            }

            // Index 0 is img-1.png, so the stored IconId is the index plus 1; the fifth icon, at
            // index 4, gives IconId 5.
            this.category.IconId = this.IconsList.SelectedIndex + 1;

            this.IconPreviewContainer.DataContext = null;
            
            this.IconPreviewContainer.DataContext = this.category;
        }
    }
}
