// Stand-in for the maker's Cake.Utilities: the password box the login window binds (a WPF
// PasswordBox whose password is the bindable Text), the V15 log and the shared texts
// (Cake.Utilities.My.Resources), plus Cake.SplashScreen's message box that first closes the splash
// screen. Only the members ProxyManager (011) uses.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Cake.Utilities
{
    public class PasswordTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(PasswordTextBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((PasswordTextBox)d).OnTextChanged((string)e.NewValue)));

        private readonly PasswordBox _passwordBox = new PasswordBox();

        private bool _syncing;

        public PasswordTextBox()
        {
            Content = _passwordBox;
            _passwordBox.PasswordChanged += (sender, e) =>
            {
                if (!_syncing)
                {
                    Text = _passwordBox.Password;
                }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Sets the password and its look: a read-only box takes no typing (the directory signs the
        /// user in), foreground colours the dots, showPlainText shows the text instead of dots and
        /// toolTip (when given) is shown over the box.
        /// </summary>
        public void Init(string text, bool isReadOnly, bool isTabStop, Brush foreground, bool showPlainText, object toolTip)
        {
            Text = text;
            _passwordBox.IsEnabled = !isReadOnly;
            _passwordBox.IsTabStop = isTabStop;
            _passwordBox.Foreground = foreground;
            if (showPlainText)
            {
                Content = new TextBlock { Text = text, Foreground = foreground };
            }
            ToolTip = toolTip;
        }

        private void OnTextChanged(string text)
        {
            if (_passwordBox.Password != (text ?? string.Empty))
            {
                _syncing = true;
                _passwordBox.Password = text ?? string.Empty;
                _syncing = false;
            }
        }
    }
}

namespace Cake.Utilities.My.Resources
{
    public static class Resources
    {
        public static string CONNECTION_MADE_SUCCESSFULLY => "The connection was made successfully.";

        public static string CONNECTION_COULD_NOT_BE_MADE => "The connection could not be made.";

        public static string CONNECTION_COULD_NOT_BE_MADE_FORMAT => "The connection could not be made: {0}";
    }
}

namespace Cake.SplashScreen
{
    public static class MessengerWithCloseSplash
    {
        /// <summary>Closes the splash screen, if one is showing, and shows the message over owner.</summary>
        public static MessageBoxResult ShowMessage(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            if (Application.Current != null)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType().Name.IndexOf("Splash", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        window.Close();
                    }
                }
            }
            return owner != null ? MessageBox.Show(owner, message, caption, button, image) : MessageBox.Show(message, caption, button, image);
        }
    }
}
