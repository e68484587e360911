// Stand-in for the same MVVM classes under their older names, Privara.Windows.MVVM.Commands and
// Privara.Windows.MVVM.ViewModels, which some ProxyManager (011) views still use: each builds on
// the Trc.Windows class of the same name.
using System;

namespace Privara.Windows.MVVM.Commands
{
    public abstract class CommandBase : Trc.Windows.MVVM.Commands.CommandBase
    {
    }

    /// <summary>Hands on to the Trc.Windows command of the same name.</summary>
    public class DelegateCommand<T> : CommandBase
    {
        private readonly Trc.Windows.MVVM.Commands.DelegateCommand<T> _command;

        public DelegateCommand(Action<T> executeMethod)
            : this(null, executeMethod)
        {
        }

        public DelegateCommand(Func<T, bool> canExecute, Action<T> executeMethod)
        {
            _command = new Trc.Windows.MVVM.Commands.DelegateCommand<T>(canExecute, executeMethod);
        }

        public override bool CanExecute(object parameter)
        {
            return _command.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            _command.Execute(parameter);
        }
    }
}

namespace Privara.Windows.MVVM.ViewModels
{
    public abstract class ViewModelBase : Trc.Windows.MVVM.ViewModels.ViewModelBase
    {
    }

    public abstract class ValidatableViewModelBase : Trc.Windows.MVVM.ViewModels.ValidatableViewModelBase
    {
    }
}
