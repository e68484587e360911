// Stand-in for the same MVVM classes under their older names, Privara.Windows.MVVM.Commands and
// Privara.Windows.MVVM.ViewModels, which some ProxyManager (011) views still use: each builds on
// the Trc.Windows class of the same name.
using System;

namespace Privara.Windows.MVVM.Commands
{
    public abstract class CommandBase : Trc.Windows.MVVM.Commands.CommandBase
    {
    }

    public class DelegateCommand<T> : CommandBase
    {
        private readonly Func<T, bool> _canExecute;
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(null, executeMethod)
        {
        }

        public DelegateCommand(Func<T, bool> canExecute, Action<T> executeMethod)
        {
            _canExecute = canExecute;
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter is T t ? t : default(T));
        }

        public override void Execute(object parameter)
        {
            _executeMethod(parameter is T t ? t : default(T));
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
