// Part of the stand-in for Silverlight for Windows Phone (System.Windows.MessageBox) and for the
// phone control library (Telerik.Windows.Controls.RadMessageBox); not the real thing. The device
// shows each box and takes the user's answer.
using System;
using System.Windows;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        OK = 1,
        Cancel = 2
    }

    public static class MessageBox
    {
        /// <summary>
        /// Shows the box and waits for the answer.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            bool ok = WindowsPhone.Device.Device.Ask(caption, messageBoxText, button == MessageBoxButton.OK ? "ok" : "ok/cancel");
            return ok ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace Telerik.Windows.Controls
{
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        YesNo,
        YesCancel
    }

    /// <summary>
    /// The button that closed a box. The app compares the first button of every kind of box
    /// with OK, and of a yes/no box also with Yes: both name that first button.
    /// </summary>
    public enum DialogResult
    {
        OK,
        Cancel,
        Yes = OK
    }

    public class MessageBoxClosedEventArgs : EventArgs
    {
        internal MessageBoxClosedEventArgs(DialogResult result, bool isCheckBoxChecked)
        {
            this.Result = result;
            this.IsCheckBoxChecked = isCheckBoxChecked;
        }

        public DialogResult Result { get; private set; }

        public bool IsCheckBoxChecked { get; private set; }
    }

    public static class RadMessageBox
    {
        /// <summary>
        /// Shows the box, with a check box where there is content for one, and returns at once;
        /// the action gets the answer when the box closes. Nothing here vibrates or is laid
        /// out, so vibrate and the alignments change nothing.
        /// </summary>
        public static void Show(string title, MessageBoxButtons buttons, string message, string checkBoxContent = null, bool isCheckBoxChecked = false, bool vibrate = true, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment verticalAlignment = VerticalAlignment.Top, Action<MessageBoxClosedEventArgs> action = null)
        {
            string text = checkBoxContent == null ? message : message + (isCheckBoxChecked ? " [x] " : " [ ] ") + checkBoxContent;
            WindowsPhone.Device.Device.Open(title, text, new string[] { "ok", "ok/cancel", "yes/no", "yes/cancel" }[(int)buttons], delegate(bool ok, string option)
            {
                if (action != null)
                {
                    action(new MessageBoxClosedEventArgs(ok ? DialogResult.OK : DialogResult.Cancel, checkBoxContent != null && (isCheckBoxChecked || option == "checked")));
                }
            });
        }
    }
}
