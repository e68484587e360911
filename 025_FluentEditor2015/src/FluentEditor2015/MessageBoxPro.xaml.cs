/*
 * Shows a modal message window through static Show overloads. Each overload creates a new instance
 * in the static newMessageBox field, applies the optional parts (owner, title, OK button, icon,
 * help topic, check box, link) through the private setters, blocks in ShowDialog, and then returns
 * the static ButtonClicked value. The setters work only on newMessageBox, so they must run after
 * the instance is created and before ShowDialog. All state is static, so the fields hold only the
 * latest dialog's values. The OK handler records the result, runs the check-box subscribers when
 * the box is ticked, and closes the window.
 */
using System.Diagnostics;
using System.Windows;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for MessageBoxPro.xaml
    /// </summary>
    public partial class MessageBoxPro : Window
    {
        /// <summary>
        /// Replaced by every Show call and read by the setters and the OK handler, so it always
        /// refers to the most recently created dialog.
        /// </summary>
        private static MessageBoxPro newMessageBox;
        /// <summary>
        /// Only the constructor and the OK handler assign this, so closing the window any other way
        /// makes Show return None.
        /// </summary>
        private static MessageBoxResult ButtonClicked;
        /// <summary>
        /// Set by SetHelpReference and read when the help reference is clicked.
        /// </summary>
        private static HelpWindow.HelpTopic helpTopic;
        /// <summary>
        /// Kept across dialogs, so a later call that passes no link leaves the earlier value here.
        /// </summary>
        private static string httpReference;

        /// <summary>
        /// Static, so subscribers would otherwise accumulate across dialogs.
        /// </summary>
        public static event RoutedEventHandler checkBox_CheckedOK;
        
        public MessageBoxPro()
        {
            InitializeComponent();
            // Clearing here drops the handlers of earlier dialogs, so a handler passed to
            // SetCheckBox runs only for the dialog it came with.
            checkBox_CheckedOK = null;
            ButtonClicked = MessageBoxResult.None;
        }

        /// <summary>
        /// Sets only the message text, and the other parts keep their XAML defaults.
        /// </summary>
        public static MessageBoxResult Show(string txtMessage)
        {
            newMessageBox = new MessageBoxPro();
            SetTxtMessage(txtMessage);
            newMessageBox.ShowDialog();
            return ButtonClicked;
        }

        public static MessageBoxResult Show(Window owner, string txtMessage, string title, MessageBoxButton button, MessageBoxImage image, string checkBoxMessage, RoutedEventHandler checkBox_Checked)
        {
            newMessageBox = new MessageBoxPro();
            SetOwner(owner);
            SetTxtMessage(txtMessage);
            SetTitle(title);
            SetButton(button);
            SetImage(image);
            SetCheckBox(checkBoxMessage, checkBox_Checked);
            newMessageBox.ShowDialog();
            return ButtonClicked;
        }

        public static MessageBoxResult Show(string txtMessage, string title, MessageBoxButton button, MessageBoxImage image, string checkBoxMessage, RoutedEventHandler checkBox_Checked)
        {
            newMessageBox = new MessageBoxPro();
            SetTxtMessage(txtMessage);
            SetTitle(title);
            SetButton(button);
            SetImage(image);
            SetCheckBox(checkBoxMessage, checkBox_Checked);
            newMessageBox.ShowDialog();
            return ButtonClicked;
        }
        public static MessageBoxResult Show(Window owner, string txtMessage, string title, MessageBoxButton button, MessageBoxImage image, string helpReferenceMessage, HelpWindow.HelpTopic helpReference, string checkBoxMessage, RoutedEventHandler checkBox_Checked)
        {
            newMessageBox = new MessageBoxPro();
            SetOwner(owner);
            SetTxtMessage(txtMessage);
            SetTitle(title);
            SetButton(button);
            SetImage(image);
            SetHelpReference(helpReferenceMessage, helpReference);
            SetCheckBox(checkBoxMessage, checkBox_Checked);
            newMessageBox.ShowDialog();
            return ButtonClicked;
        }

        public static MessageBoxResult Show(Window owner, string txtMessage, string title, MessageBoxButton button, MessageBoxImage image, string helpRefereneMessage, HelpWindow.HelpTopic helpReference)
        {
            newMessageBox = new MessageBoxPro();
            SetOwner(owner);
            SetTxtMessage(txtMessage);
            SetTitle(title);
            SetButton(button);
            SetImage(image);
            SetHelpReference(helpRefereneMessage, helpReference);
            newMessageBox.ShowDialog();
            return ButtonClicked;
        }

        public static MessageBoxResult Show(Window owner, string txtMessage, string title, MessageBoxButton button, MessageBoxImage image, string httpLink, string httpLinkText)
        {
            newMessageBox = new MessageBoxPro();
            SetOwner(owner);
            SetTxtMessage(txtMessage);
            SetTitle(title);
            SetButton(button);
            SetImage(image);
            SettHttpLink(httpLink, httpLinkText);
            newMessageBox.ShowDialog();
            return ButtonClicked;
        }

        private static void SetOwner(Window owner)
        {
            newMessageBox.Owner = owner;
            newMessageBox.WindowStartupLocation =  WindowStartupLocation.CenterOwner;
        }

        private static void SetTxtMessage(string txtMessage)
        {
            newMessageBox.textMessage.Text = txtMessage;
        }

        private static void SetTitle(string title)
        {
            newMessageBox.Title = title;
        }

        private static void SetImage(MessageBoxImage image)
        {
            newMessageBox.messageBoxImage.Visibility = System.Windows.Visibility.Visible;
            newMessageBox.messageBoxImage.Source = GetSystemImage(image);
        }
        /// <summary>
        /// Only OK is supported. Any other value throws before ShowDialog, so no window appears and
        /// the exception reaches the caller of Show.
        /// </summary>
        private static void SetButton(MessageBoxButton button)
        {
            newMessageBox.buttonGrid.Visibility = System.Windows.Visibility.Visible;
            switch (button)
            {
                case MessageBoxButton.OK:
                    newMessageBox.buttonOK.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }
        private static void SetHelpReference(string helpRefereneMessage, HelpWindow.HelpTopic helpReference)
        {
            helpTopic = helpReference;
            newMessageBox.helpReference.Visibility = System.Windows.Visibility.Visible;
            newMessageBox.helpReferenceText.Text = helpRefereneMessage;
        }
        /// <summary>
        /// Adds the handler to the static event that buttonOK_Click invokes when the box is ticked.
        /// </summary>
        private static void SetCheckBox(string checkBoxMessage, RoutedEventHandler checkBox_Checked)
        {   
            newMessageBox.checkBox.Visibility = System.Windows.Visibility.Visible;
            newMessageBox.checkBox.Content = checkBoxMessage;
            checkBox_CheckedOK += checkBox_Checked;
        }

        /// <summary>
        /// Shows the link only when a non-empty target is given. The caption is applied separately,
        /// so text without a target stays hidden.
        /// </summary>
        private static void SettHttpLink(string httpLink, string httpLinkText)
        {
            if (!string.IsNullOrEmpty(httpLink)) { newMessageBox.Link.Visibility = System.Windows.Visibility.Visible; httpReference = httpLink; }
            if (!string.IsNullOrEmpty(httpLinkText)) { newMessageBox.httpLinkText.Text = httpLinkText; }
        }
        /// <summary>
        /// Four values are mapped. Error, Stop, Information, Warning and Hand share enum values
        /// with the cases shown, so they map here too. None falls to the default, which returns
        /// null and leaves an empty image area, because SetImage has already made it visible.
        /// </summary>
        private static System.Windows.Media.ImageSource GetSystemImage(MessageBoxImage icon)
        {
            System.Drawing.Icon iconSys = null;
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    iconSys = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxImage.Asterisk:
                    iconSys = System.Drawing.SystemIcons.Information;
                    break;
                case MessageBoxImage.Exclamation:
                    iconSys = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxImage.Question:
                    iconSys = System.Drawing.SystemIcons.Question;
                    break;
                default:
                    return null;
            }
            // Converts the GDI icon handle to a WPF bitmap. Int32Rect.Empty takes the whole icon.
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(iconSys.Handle,
                System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }


        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            ButtonClicked = MessageBoxResult.OK;
            // The handlers run before Close, so they still see the dialog open.
            if(newMessageBox.checkBox.IsChecked==true) { checkBox_CheckedOK.Invoke(sender, e); }
            newMessageBox.Close();
            // Returns focus to the owning window once the dialog is gone. Show overloads without
            // an owner skip this.
            if (Owner != null)
            {
                newMessageBox.Owner.Activate();
            }
        }

        private void OnHelpReference_Click(object sender, RoutedEventArgs e)
        {
            // Uses the topic stored by the most recent SetHelpReference call.
            HelpWindow.ShowHelp(helpTopic);
        }

        private void OnHttpLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the stored target with the shell's default handler for it.
            Process.Start(httpReference);
        }
    }
}
