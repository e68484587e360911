/*
 * Sets up the Active Directory integration screen. Init sets up the validation-system selector and
 * loads the rules into the grid. It then hands ViewModel the rules, a reload callback and the grid
 * view model's add, edit and delete commands. Refresh is used both for the first load and for
 * every later reload. Each time, it fetches a new collection, re-initialises the grid with it and
 * returns it, so the view model keeps the same collection the grid shows.
 */
using System;
using System.Windows;
using Cake.DomainReuser.BLL;
using Cake.DomainReuser.Configuration.Configuration.ActiveDirectoryIntegration;
using Cake.SplashScreen;
using Trc.Windows.MVVM.Commands;
using Cake.Utilities;
using System.Collections.ObjectModel;
using Application = System.Windows.Forms.Application;

namespace  ProxyManager.ActiveDirectoryIntegration
{
    /// <summary>
    /// Interaction logic for ActiveDirectoryIntegrationUserControl.xaml
    /// </summary>
    public partial class ActiveDirectoryIntegrationUserControl  
    {
        #region Constructor
        public ActiveDirectoryIntegrationUserControl()
        {
            InitializeComponent();            
        }

        #endregion Constructor


        #region Methods

        #region Public methods
        public void Init(bool useBuiltinValidationSystem)
        {
            // If the built-in system is used, an empty string is passed to the selector. Otherwise
            // "AD" is passed, the same text as
            // ValidationSystemManager.ValidationSystemConfigADValue.
            string validationSystem = String.Empty;
            if (!useBuiltinValidationSystem)
            {
                validationSystem = "AD";
            }

            validationSystemUserControl.Init(validationSystem, ActiveDirectoryIntegrationResources.BuiltinSecurityOptionItem_Text, ValidationSystemManager.SaveValidationSystem);
            ObservableCollection<ADRule> rules = Refresh();
            DelegateCommand<object> addRuleCommand = null;
            DelegateCommand<object> editRuleCommand = null;
            DelegateCommand<object> deleteRuleCommand = null;
            // If the grid's DataContext is not that view model, all three commands stay null and
            // ViewModel receives nulls.
            var vm = adminActiveDirectoryRules.DataContext as ActiveDirectoryRulesDatagridViewModel;
            if (vm != null)
            {
                // This is a hard cast, so a command of any other type throws InvalidCastException
                // here.
                addRuleCommand = (DelegateCommand<object>)vm.AddRuleCommand;
                editRuleCommand = (DelegateCommand<object>)vm.EditRuleCommand;
                deleteRuleCommand = (DelegateCommand<object>)vm.DeleteRuleCommand;
            }
            
            // Refresh is passed as a method group, so the view model's reload runs back through
            // this control and re-initialises the grid.
            ViewModel.Init(rules, Refresh, addRuleCommand, editRuleCommand, deleteRuleCommand);
        }

        #endregion Public methods

        #region Private methods

        private ObservableCollection<ADRule> Refresh()
        {
            var rules = ADRulesManager.GetAdRules();
            adminActiveDirectoryRules.Init(rules);
            return rules;
        }

        #endregion Private methods

        #endregion Methods
    }
}
