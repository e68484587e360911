// Stand-in for the maker's MVVM classes of Trc.Windows (namespaces Trc.Windows.MVVM.Commands and
// Trc.Windows.MVVM.ViewModels): commands with CanExecuteChanged, a view-model base that notifies
// property changes, tells whether any changed and re-queries its commands, and a view model that validates its fields through
// IDataErrorInfo. Only the members ProxyManager (011) calls. No WPF type is used here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Trc.Windows.MVVM.Commands
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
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

namespace Trc.Windows.MVVM.ViewModels
{
    using Trc.Windows.MVVM.Commands;

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private bool _hasChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            _hasChanged = true;
            RaisePropertyChanged(propertyName);
        }

        /// <summary>Notifies a change the view model made itself (such as its validation error), which HasChanged doesn't count.</summary>
        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>True when a property changed since the view last filled the view model.</summary>
        public bool HasChanged()
        {
            return _hasChanged;
        }

        /// <summary>Tells every command the view model holds to re-query CanExecute.</summary>
        protected void ReevaluateAllCommands()
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    (field.GetValue(this) as CommandBase)?.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Raises the change of every public property once the view has filled the view model.</summary>
        public void OnViewModelInitialized()
        {
            RaisePropertyChanged(string.Empty);
            _hasChanged = false;
        }
    }

    /// <summary>
    /// A view model whose fields are checked by OnValidateField, through IDataErrorInfo for bound
    /// fields and through IsValid for all of them; Error holds the last failure.
    /// </summary>
    public abstract class ValidatableViewModelBase : ViewModelBase, IDataErrorInfo
    {
        protected string myLasErrorFieldName = string.Empty;

        private string _error = string.Empty;

        public virtual string Error
        {
            get => _error;
            protected set
            {
                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        public string this[string fieldName]
        {
            get
            {
                string result = OnValidateField(fieldName) ?? string.Empty;
                if (result.Length > 0)
                {
                    myLasErrorFieldName = fieldName;
                    Error = result;
                }
                else if (fieldName == myLasErrorFieldName)
                {
                    myLasErrorFieldName = string.Empty;
                    Error = string.Empty;
                }
                return result;
            }
        }

        /// <summary>Checks every settable public property; false at the first one that fails.</summary>
        public bool IsValid()
        {
            foreach (string name in ValidatedFieldNames())
            {
                if (this[name].Length > 0)
                {
                    return false;
                }
            }
            return true;
        }

        protected abstract string OnValidateField(string fieldName);

        private IEnumerable<string> ValidatedFieldNames()
        {
            return GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Select(p => p.Name)
                .Distinct();
        }
    }
}
