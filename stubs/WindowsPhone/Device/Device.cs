// Part of the stand-in for Silverlight for Windows Phone; not the real thing. The phone's screen and
// touch as text: it prints the shown page and takes commands, one a line.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;

namespace WindowsPhone.Device
{
    /// <summary>
    /// The phone that runs the app: it shows the root frame's page and passes the user's
    /// commands to it. Commands: tap NAME-OR-TEXT, type NAME TEXT, check NAME, pick NAME INDEX,
    /// item LIST INDEX, checkitem LIST INDEX, back, answer ok|cancel|yes|no [checked], tiles, reminders,
    /// agent, wait SECONDS, quit.
    /// </summary>
    public class Device
    {
        private static readonly string[] PageCommands = new string[] { "tap", "type", "check", "pick", "item", "checkitem", "back" };

        private readonly TextWriter output;

        // The message boxes that wait for an answer without blocking the app, first shown first.
        private readonly List<KeyValuePair<string, Action<bool, string>>> boxes = new List<KeyValuePair<string, Action<bool, string>>>();

        private TextReader input;
        private int launchedShown;

        public Device(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
            Current = this;
        }

        public static Device Current { get; private set; }

        /// <summary>
        /// Gets whether the app has closed (Back on its first page, quit, or a crash).
        /// </summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Starts the app as the phone does: its lifetime services, Launching, then the first
        /// page of the frame.
        /// </summary>
        public void Launch(PhoneApplicationFrame frame, Uri page)
        {
            this.Do(delegate
            {
                foreach (object item in Application.Current.ApplicationLifetimeObjects)
                {
                    IApplicationService service = item as IApplicationService;
                    if (service != null)
                    {
                        service.StartService(new ApplicationServiceContext());
                    }
                }

                if (PhoneApplicationService.Current != null)
                {
                    PhoneApplicationService.Current.OnLaunching();
                }

                frame.Navigate(page);
            });
            if (!this.IsClosed)
            {
                this.output.Write(this.Screen());
            }
        }

        /// <summary>
        /// Runs the commands, one a line, until they end or the app closes, and prints the
        /// screen after each; a message box takes its answer from the lines that follow.
        /// </summary>
        public void Run(TextReader commands)
        {
            this.input = commands;
            string line;
            while (!this.IsClosed && (line = this.input.ReadLine()) != null)
            {
                this.output.WriteLine("> " + line);
                this.Do(delegate { this.Execute(line.Trim()); });
                if (!this.IsClosed)
                {
                    this.output.Write(this.Screen());
                }
            }
        }

        public void Run(string commands)
        {
            this.Run(new StringReader(commands));
        }

        /// <summary>
        /// Gets the screen as text: the page, the tray's progress, the application bar and the
        /// open message box.
        /// </summary>
        public string Screen()
        {
            StringBuilder screen = new StringBuilder();
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            PhoneApplicationPage page = frame == null ? null : frame.Content as PhoneApplicationPage;
            if (page == null)
            {
                return "(no page)" + Environment.NewLine;
            }

            screen.AppendLine("== " + frame.CurrentSource + " ==");
            if (SystemTray.IsVisible && SystemTray.ProgressIndicator != null && SystemTray.ProgressIndicator.IsVisible)
            {
                screen.AppendLine("[tray] " + SystemTray.ProgressIndicator.Text);
            }

            Show(page, screen);
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                screen.Append("[bar]");
                foreach (ApplicationBarMenuItem item in this.BarItems(page))
                {
                    screen.Append(" (" + item.Text + (item.IsEnabled ? ")" : ", off)"));
                }

                screen.AppendLine();
            }

            foreach (KeyValuePair<string, Action<bool, string>> box in this.boxes)
            {
                screen.AppendLine(box.Key);
            }

            return screen.ToString();
        }

        /// <summary>
        /// Shows a message box and blocks until the user answers; with no input left the answer
        /// is cancel (no).
        /// </summary>
        internal static bool Ask(string caption, string text, string buttons)
        {
            Device device = Current;
            if (device == null)
            {
                return false;
            }

            device.output.WriteLine(Box(caption, text, buttons));
            string line;
            while ((line = device.input.ReadLine()) != null)
            {
                device.output.WriteLine("> " + line);
                string[] words = line.Trim().Split(' ');
                if (words[0] == "answer")
                {
                    return IsYes(words);
                }

                device.output.WriteLine("The message box waits for an answer.");
            }

            return false;
        }

        /// <summary>
        /// Shows a message box that does not block; the answer command closes it, with the word
        /// after the answer ("checked" for a box's check box).
        /// </summary>
        internal static void Open(string caption, string text, string buttons, Action<bool, string> closed)
        {
            if (Current != null)
            {
                Current.boxes.Add(new KeyValuePair<string, Action<bool, string>>(Box(caption, text, buttons), closed));
            }
        }

        private static string Box(string caption, string text, string buttons)
        {
            return "[message box] " + caption + ": " + text + " (" + buttons + ")";
        }

        private static bool IsYes(string[] words)
        {
            return words.Length > 1 && (words[1] == "ok" || words[1] == "yes");
        }

        /// <summary>
        /// Runs user input on the UI thread, then the work it queued. An exception that no
        /// UnhandledException handler handles stops the app, as on the phone.
        /// </summary>
        private void Do(Action action)
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            try
            {
                dispatcher.Run(TimeSpan.Zero);
                Dispatcher.Invoke(action);
                dispatcher.Run(TimeSpan.Zero);
            }
            catch (Exception e)
            {
                this.IsClosed = true;
                this.output.WriteLine("The app has stopped: " + e);
            }

            for (; this.launchedShown < LaunchedTasks.Items.Count; this.launchedShown++)
            {
                this.output.WriteLine("[launched] " + LaunchedTasks.Items[this.launchedShown]);
            }
        }

        private void Execute(string line)
        {
            string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : string.Empty;
            string rest = line.Substring(verb.Length).Trim();
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            PhoneApplicationPage page = frame == null ? null : frame.Content as PhoneApplicationPage;
            if (Array.IndexOf(PageCommands, verb) >= 0 && (page == null || this.boxes.Count > 0))
            {
                this.output.WriteLine(page == null ? "No page is shown." : "The message box waits for an answer.");
                return;
            }

            switch (verb)
            {
                case "tap":
                    this.Tap(page, rest);
                    break;
                case "type":
                    this.Type(page, words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "check":
                    ToggleButton toggle = FindByName(page, rest) as ToggleButton;
                    if (toggle != null)
                    {
                        toggle.PerformClick();
                    }
                    else
                    {
                        this.output.WriteLine("Nothing to check: " + rest);
                    }

                    break;
                case "pick":
                    this.Pick(page, words[1], int.Parse(words[2]));
                    break;
                case "item":
                    this.Item(page, words[1], int.Parse(words[2]), false);
                    break;
                case "checkitem":
                    this.Item(page, words[1], int.Parse(words[2]), true);
                    break;
                case "back":
                    CancelEventArgs e = new CancelEventArgs();
                    page.OnBackKeyPress(e);
                    if (!e.Cancel && frame.CanGoBack)
                    {
                        frame.GoBack();
                    }
                    else if (!e.Cancel)
                    {
                        this.Close();
                    }

                    break;
                case "answer":
                    if (this.boxes.Count == 0)
                    {
                        this.output.WriteLine("No message box is open.");
                        break;
                    }

                    Action<bool, string> closed = this.boxes[0].Value;
                    this.boxes.RemoveAt(0);
                    closed(IsYes(words), words.Length > 2 ? words[2] : null);
                    break;
                case "tiles":
                    foreach (ShellTile tile in ShellTile.ActiveTiles)
                    {
                        StandardTileData data = tile.Data;
                        this.output.WriteLine(string.Format("[tile] {0} title: {1}, count: {2}, image: {3}, back: {4} / {5}, back image: {6}", tile.NavigationUri, data.Title, data.Count, data.BackgroundImage, data.BackTitle, data.BackContent, data.BackBackgroundImage));
                    }

                    break;
                case "reminders":
                    foreach (ScheduledAction action in ScheduledActionService.GetActions<ScheduledAction>())
                    {
                        ScheduledNotification notification = action as ScheduledNotification;
                        this.output.WriteLine(string.Format("[{0}] {1} at {2}{3}", action.GetType().Name, action.Name, action.BeginTime, notification == null ? string.Empty : ": " + notification.Title + " / " + notification.Content));
                    }

                    break;
                case "agent":
                    // The agent runs apart from the app on the phone: its failure is not the app's.
                    try
                    {
                        ScheduledActionService.RunAgents();
                    }
                    catch (Exception ex)
                    {
                        this.output.WriteLine("The agent has stopped: " + ex);
                    }

                    break;
                case "wait":
                    Deployment.Current.Dispatcher.Run(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                    break;
                case "quit":
                    this.Close();
                    break;
                default:
                    this.output.WriteLine("Unknown command: " + line);
                    break;
            }
        }

        /// <summary>
        /// Writes the shown part of the tree: texts, input controls with their names and values,
        /// lists with their items (indexed) and pickers with the selected item.
        /// </summary>
        private static void Show(DependencyObject d, StringBuilder screen)
        {
            if (!IsShown(d))
            {
                return;
            }

            FrameworkElement element = d as FrameworkElement;
            string name = element == null ? string.Empty : element.Name;
            TextBlock textBlock = d as TextBlock;
            TextBox textBox = d as TextBox;
            PasswordBox passwordBox = d as PasswordBox;
            ToggleButton toggle = d as ToggleButton;
            ItemsControl list = d as ItemsControl;
            RadDateTimePicker datePicker = d as RadDateTimePicker;
            if (textBlock != null && !string.IsNullOrEmpty(textBlock.Text))
            {
                screen.AppendLine(textBlock.Text);
            }
            else if (textBox != null)
            {
                screen.AppendLine("[text box " + name + "] " + textBox.Text);
            }
            else if (passwordBox != null)
            {
                screen.AppendLine("[password box " + name + "] " + new string('*', passwordBox.Password.Length));
            }
            else if (toggle != null)
            {
                screen.AppendLine((toggle.IsChecked == true ? "[x] " : "[ ] ") + name + " " + Text(toggle));
            }
            else if (d is ButtonBase)
            {
                screen.AppendLine("[button " + name + "] " + Text(d));
            }
            else if (datePicker != null)
            {
                screen.AppendLine("[picker " + name + "] " + datePicker.Value);
            }
            else if (d is RadListPicker)
            {
                screen.AppendLine("[picker " + name + "] " + Text(d));
            }
            else if (d is RadBusyIndicator && ((RadBusyIndicator)d).IsRunning)
            {
                screen.AppendLine("[busy]");
            }
            else if (d is PivotItem)
            {
                screen.AppendLine("-- " + ((PivotItem)d).Header + " --");
            }
            else if (list != null && !(d is Pivot))
            {
                RadDataBoundListBox checkList = d as RadDataBoundListBox;
                screen.AppendLine("[list " + name + "]");
                for (int i = 0; i < list.Items.Count; i++)
                {
                    string check = checkList == null || !checkList.IsCheckModeActive ? string.Empty : checkList.CheckedItems.Contains(list.Items[i]) ? "[x] " : "[ ] ";
                    screen.AppendLine("  " + i + ": " + check + Text(list.ContainerFromItem(list.Items[i])));
                }

                return;
            }
            else if (OwnText(d).Length > 0)
            {
                screen.AppendLine(OwnText(d));
            }

            if (textBox == null && toggle == null && !(d is ButtonBase) && !(d is RadListPicker) && !IsFolded(d))
            {
                foreach (DependencyObject child in d.GetChildren())
                {
                    Show(child, screen);
                }
            }
        }

        /// <summary>
        /// The texts shown in an element and below it, joined.
        /// </summary>
        private static string Text(DependencyObject d)
        {
            List<string> texts = new List<string>();
            string own = OwnText(d);
            if (own.Length > 0)
            {
                texts.Add(own);
            }

            foreach (DependencyObject child in d.GetChildren())
            {
                string text = IsShown(child) ? Text(child) : string.Empty;
                if (text.Length > 0)
                {
                    texts.Add(text);
                }
            }

            return string.Join(" | ", texts);
        }

        /// <summary>
        /// The element's own text: a text block's or box's, or content shown as plain text.
        /// </summary>
        private static string OwnText(DependencyObject d)
        {
            TextBlock textBlock = d as TextBlock;
            TextBox textBox = d as TextBox;
            ContentControl control = d as ContentControl;
            if (textBlock != null)
            {
                // A text block bound to a null value shows nothing, as an empty one does.
                return textBlock.Text == null ? string.Empty : textBlock.Text;
            }

            if (textBox != null)
            {
                return textBox.Text;
            }

            if (control != null && control.Content != null && !(control.Content is UIElement) && d.GetChildren().Count == 0)
            {
                return control.Content.ToString();
            }

            return string.Empty;
        }

        private static bool IsShown(DependencyObject d)
        {
            UIElement element = d as UIElement;
            return element == null || element.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Whether only the element's header shows: a pivot item that is not the selected one.
        /// </summary>
        private static bool IsFolded(DependencyObject d)
        {
            for (DependencyObject parent = d.TreeParent; d is PivotItem && parent != null; parent = parent.TreeParent)
            {
                Pivot pivot = parent as Pivot;
                if (pivot != null)
                {
                    return pivot.SelectedItem != d;
                }
            }

            return false;
        }

        /// <summary>
        /// The first shown element that matches, depth first.
        /// </summary>
        private static UIElement Find(DependencyObject d, Predicate<DependencyObject> match)
        {
            if (!IsShown(d))
            {
                return null;
            }

            if (match(d))
            {
                return d as UIElement;
            }

            foreach (DependencyObject child in IsFolded(d) ? new List<DependencyObject>() : d.GetChildren())
            {
                UIElement found = Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private static UIElement FindByName(PhoneApplicationPage page, string name)
        {
            return Find(page, delegate(DependencyObject d) { return d is FrameworkElement && ((FrameworkElement)d).Name == name; });
        }

        /// <summary>
        /// The bar's buttons, then its menu items while the menu is enabled.
        /// </summary>
        private List<ApplicationBarMenuItem> BarItems(PhoneApplicationPage page)
        {
            List<ApplicationBarMenuItem> items = new List<ApplicationBarMenuItem>();
            foreach (object button in page.ApplicationBar.Buttons)
            {
                items.Add((ApplicationBarMenuItem)button);
            }

            foreach (object item in page.ApplicationBar.IsMenuEnabled ? page.ApplicationBar.MenuItems : new object[0])
            {
                items.Add((ApplicationBarMenuItem)item);
            }

            return items;
        }

        /// <summary>
        /// Taps an element by name, else a bar button or menu item by text (the focus stays
        /// where it is, as on the phone), else an element or a pivot header by its text; text
        /// of the same case is looked for first. A tap inside a button clicks the button.
        /// </summary>
        private void Tap(PhoneApplicationPage page, string target)
        {
            UIElement element = FindByName(page, target);
            foreach (StringComparison comparison in new StringComparison[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                if (element == null && page.ApplicationBar != null && page.ApplicationBar.IsVisible)
                {
                    foreach (ApplicationBarMenuItem item in this.BarItems(page))
                    {
                        if (string.Equals(item.Text, target, comparison))
                        {
                            if (item.IsEnabled)
                            {
                                item.PerformClick();
                            }

                            return;
                        }
                    }
                }

                if (element == null)
                {
                    element = Find(page, delegate(DependencyObject d) { return string.Equals(d is PivotItem ? Convert.ToString(((PivotItem)d).Header) : OwnText(d), target, comparison); });
                }
            }

            if (element == null)
            {
                this.output.WriteLine("Nothing to tap: " + target);
                return;
            }

            // A tap on a pivot item's header brings the item into view.
            for (DependencyObject d = element.TreeParent; element is PivotItem && d != null; d = d.TreeParent)
            {
                if (d is Pivot)
                {
                    ((Pivot)d).SelectedItem = element;
                    return;
                }
            }

            for (DependencyObject d = element; d != null; d = d.TreeParent)
            {
                if (d is ButtonBase)
                {
                    ((ButtonBase)d).PerformClick();
                    return;
                }
            }

            element.PerformTap();
        }

        /// <summary>
        /// Types into a text box, password box or date picker; it takes the focus first.
        /// </summary>
        private void Type(PhoneApplicationPage page, string name, string text)
        {
            Control control = FindByName(page, name) as Control;
            if (control == null)
            {
                this.output.WriteLine("Nothing to type into: " + name);
                return;
            }

            control.Focus();
            if (control is TextBox)
            {
                ((TextBox)control).Text = text;
            }
            else if (control is PasswordBox)
            {
                ((PasswordBox)control).Password = text;
            }
            else if (control is RadDateTimePicker)
            {
                ((RadDateTimePicker)control).Value = DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
        }

        private void Pick(PhoneApplicationPage page, string name, int index)
        {
            Selector selector = FindByName(page, name) as Selector;
            if (selector == null)
            {
                this.output.WriteLine("Nothing to pick from: " + name);
                return;
            }

            selector.Focus();
            selector.SelectedIndex = index;
        }

        /// <summary>
        /// Taps, or checks or unchecks, the item at the index of a list.
        /// </summary>
        private void Item(PhoneApplicationPage page, string name, int index, bool check)
        {
            ItemsControl list = FindByName(page, name) as ItemsControl;
            RadDataBoundListBox checkList = list as RadDataBoundListBox;
            if (list == null || index >= list.Items.Count)
            {
                this.output.WriteLine("No item " + index + " in " + name);
                return;
            }

            object item = list.Items[index];
            if (check && checkList != null && checkList.CheckedItems.Contains(item))
            {
                checkList.CheckedItems.Remove(item);
            }
            else if (check && checkList != null)
            {
                checkList.CheckedItems.Add(item);
            }
            else
            {
                ((UIElement)list.ContainerFromItem(item)).PerformTap();
            }
        }

        /// <summary>
        /// The app closes: Closing, then its lifetime services stop.
        /// </summary>
        private void Close()
        {
            this.IsClosed = true;
            if (PhoneApplicationService.Current != null)
            {
                PhoneApplicationService.Current.OnClosing();
            }

            foreach (object item in Application.Current.ApplicationLifetimeObjects)
            {
                IApplicationService service = item as IApplicationService;
                if (service != null)
                {
                    service.StopService();
                }
            }

            this.output.WriteLine("The app has closed.");
        }
    }
}
