// Stand-in for the maker's WPF window framework Trc.Windows: the ribbon window base of the main
// window and the command that cancels a dialog. Plain WPF; only the members ProxyManager (011)
// uses.
using System;
using System.Windows;

namespace Trc.Windows
{
    /// <summary>The maker's ribbon window: a WPF window whose title is the program's.</summary>
    public class TrcRibbonWindow : Window
    {
        public TrcRibbonWindow()
        {
            Title = AppDomain.CurrentDomain.FriendlyName;
        }
    }
}

namespace Trc.Windows.MVVM
{
    /// <summary>Closes the given dialog window with a false result.</summary>
    public class WindowCancelCommand : Trc.Windows.MVVM.Commands.CommandBase
    {
        private readonly Window _window;

        public WindowCancelCommand(Window window)
        {
            _window = window;
        }

        public override bool CanExecute(object parameter)
        {
            return _window != null;
        }

        public override void Execute(object parameter)
        {
            _window.DialogResult = false;
        }
    }
}
