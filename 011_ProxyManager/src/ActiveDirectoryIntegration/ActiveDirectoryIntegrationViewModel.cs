/*
 * Backs the Active Directory integration view with bindable commands. Save writes the held rule
 * collection through ADRulesManager. Refresh replaces that collection with whatever the view's
 * callback returns. The add, edit and delete commands come from outside and are only re-exposed
 * here. Init must run before Save or Refresh exist, because it creates both commands and sets the
 * collection and callback they read. Every command setter raises PropertyChanged, so bindings pick
 * up commands assigned after the view loads.
 */
using System;
using System.Collections.ObjectModel;
using Cake.DomainReuser.BLL;
using Trc.Windows.MVVM.Commands;
using Trc.Windows.MVVM.ViewModels;

namespace  ProxyManager.ActiveDirectoryIntegration
{
    public class ActiveDirectoryIntegrationViewModel : ViewModelBase
    {
        #region Fields

        private ObservableCollection<ADRule> _rules;
        /// <summary>
        /// This callback is supplied by the view. It reloads the rules and returns the new
        /// collection that the grid now shows.
        /// </summary>
        private Func<ObservableCollection<ADRule>> _refresh;
        private CommandBase _refreshCmd;
        private CommandBase _saveCmd;
        private CommandBase _AddRuleCommand;
        private CommandBase _EditRuleCommand;
        private CommandBase _DeleteRuleCommand;

        #endregion Fields


        #region Methods

        #region Public methods
        /// <summary>
        /// A null refresh throws, but a null rules collection is accepted. The add, edit and delete
        /// commands are overwritten on every call, null included. The method always returns true.
        /// </summary>
        public bool Init(ObservableCollection<ADRule> rules, Func<ObservableCollection<ADRule>> refresh, CommandBase addRuleCommand, CommandBase editRuleCommand, CommandBase deleteRuleCommand)
        {
            if (refresh == null)
                throw new ArgumentNullException("refresh");
            _rules = rules;
            _refresh = refresh;
            // Save and Refresh are created only on the first Init. Their lambdas read _rules and
            // _refresh when they run, so a later Init still takes effect without replacing the
            // command objects.
            if (SaveCommand == null)
                SaveCommand = new DelegateCommand<object>(param => DoSaveAdRules());
            if (RefreshCommand == null)
                RefreshCommand = new DelegateCommand<object>(param => DoRefresh());
            AddRuleCommand = addRuleCommand;
            EditRuleCommand = editRuleCommand;
            DeleteRuleCommand = deleteRuleCommand;
            return true;
        }

        #endregion Public methods

        #endregion Methods


        #region Properties

        public CommandBase RefreshCommand
        {
            get { return _refreshCmd; }
            set
            {
                _refreshCmd = value;
                OnPropertyChanged("RefreshCommand");
            }
        }

        public CommandBase SaveCommand
        {
            get { return _saveCmd; }
            set
            {
                _saveCmd = value;
                OnPropertyChanged("SaveCommand");
            }
        }

        /// <summary>
        /// Keeps the reloaded collection (the one the grid now shows), so Save writes it.
        /// </summary>
        private bool DoRefresh()
        {
            bool retval = false;
            // Init rejects a null callback, so this branch fails only if DoRefresh runs before
            // Init.
            if (_refresh != null)
            {
                _rules = _refresh();
                retval = true;
            }
            else
            {
                retval = false;
            }
            return retval;
        }

        public CommandBase AddRuleCommand
        {
            get { return _AddRuleCommand; }
            set
            {
                _AddRuleCommand = value;
                OnPropertyChanged("AddRuleCommand");
            }
        }
        public CommandBase EditRuleCommand
        {
            get { return _EditRuleCommand; }
            set
            {
                _EditRuleCommand = value;
                OnPropertyChanged("EditRuleCommand");
            }
        }
        public CommandBase DeleteRuleCommand
        {
            get { return _DeleteRuleCommand; }
            set
            {
                _DeleteRuleCommand = value;
                OnPropertyChanged("DeleteRuleCommand");
            }
        }

        #endregion Properties

        #region Private methods

        /// <summary>
        /// The result of the save is already reported to the user by ADRulesManager.DoSaveAdRules.
        /// </summary>
        private bool DoSaveAdRules()
        {
            return ADRulesManager.DoSaveAdRules(_rules);
        }

        #endregion Private methods
    }
}
