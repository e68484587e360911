// Stand-in for the maker's Core.GUI: message boxes over the WPF MessageBox, window (dispatcher
// idle wait, program icon), focus and grid helpers. Only the members ProxyManager (011) uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;

namespace Core.GUI
{
    public static class Messenger
    {
        public static MessageBoxResult ShowMessage(DependencyObject owner, string message, bool logMessage)
        {
            return ShowMessage(owner, message, Core.Utils.AppNameUtils.GetCurrentExeTitle(), MessageBoxButton.OK, MessageBoxImage.Information, logMessage);
        }

        public static MessageBoxResult ShowMessage(DependencyObject owner, string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return ShowMessage(owner, message, caption, button, image, MessageBoxResult.None, false);
        }

        public static MessageBoxResult ShowMessage(DependencyObject owner, string message, string caption, MessageBoxButton button, MessageBoxImage image, bool logMessage)
        {
            return ShowMessage(owner, message, caption, button, image, MessageBoxResult.None, logMessage);
        }

        /// <summary>Shows the message over the window that holds owner; logMessage also writes it to the program log.</summary>
        public static MessageBoxResult ShowMessage(DependencyObject owner, string message, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult, bool logMessage)
        {
            if (logMessage)
            {
                Core.Logging.CoreLog.GetInstance().WriteEntry(message);
            }
            Window window = owner == null ? null : Window.GetWindow(owner);
            return window != null
                ? MessageBox.Show(window, message, caption, button, image, defaultResult)
                : MessageBox.Show(message, caption, button, image, defaultResult);
        }
    }

    public static class WPFMessageBox
    {
        /// <summary>A message box over owner (or the active window); icon is the program's, shown by the window itself.</summary>
        public static MessageBoxResult Show(ImageSource icon, string caption, string message, MessageBoxButton button, MessageBoxImage image, Window owner = null, bool logMessage = false)
        {
            owner = owner ?? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            return Messenger.ShowMessage(owner, message, caption, button, image, logMessage);
        }
    }

    public static class UIElementExtensions
    {
        /// <summary>Gives element the keyboard focus once the window has loaded.</summary>
        public static void SetFocusOnUIElement(this FrameworkElement container, UIElement element)
        {
            container.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => element?.Focus()));
        }
    }

    public static class GridControlExtensions
    {
        /// <summary>The selected rows of type T, with the current row added when it is not selected.</summary>
        public static IEnumerable<T> GetSelectedItemsIncludingCurrenItem<T>(this GridControl grid)
        {
            List<T> items = grid.SelectedItems.OfType<T>().ToList();
            if (grid.CurrentItem is T current && !items.Contains(current))
            {
                items.Add(current);
            }
            return items;
        }
    }
}
