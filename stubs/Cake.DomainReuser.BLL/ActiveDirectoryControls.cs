// Stand-in for the CAKE domain layer's Active Directory configuration controls (assembly
// Cake.DomainReuser.BLL, namespace Cake.DomainReuser.Configuration.Configuration.ActiveDirectoryIntegration):
// the choice of validation system with its save button, and the grid of directory rules with its
// view model's add, edit and delete commands. Plain WPF; written from the callers in ProxyManager (011).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Cake.DomainReuser.BLL;
using Trc.Windows.MVVM.Commands;
using Trc.Windows.MVVM.ViewModels;

namespace Cake.DomainReuser.Configuration.Configuration.ActiveDirectoryIntegration
{
    public delegate bool SaveValidationSystemHandler(string validationSystem, out string errorMessage);

    public class ValidationSystemEdition : UserControl
    {
        /// <summary>The value saved for Active Directory validation; the built-in system saves an empty value.</summary>
        public const string ActiveDirectoryValue = "AD";

        private readonly RadioButton _builtin = new RadioButton { GroupName = "ValidationSystem" };
        private readonly RadioButton _activeDirectory = new RadioButton { GroupName = "ValidationSystem", Content = "Active Directory" };
        private SaveValidationSystemHandler _save;

        public ValidationSystemEdition()
        {
            var save = new Button { Content = "Save", HorizontalAlignment = HorizontalAlignment.Left };
            save.Click += (sender, e) => Save();
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(_builtin);
            panel.Children.Add(_activeDirectory);
            panel.Children.Add(save);
            Content = panel;
        }

        public void Init(string validationSystem, string builtinText, SaveValidationSystemHandler save)
        {
            _builtin.Content = builtinText;
            _activeDirectory.IsChecked = validationSystem == ActiveDirectoryValue;
            _builtin.IsChecked = !_activeDirectory.IsChecked;
            _save = save;
        }

        private void Save()
        {
            string errorMessage;
            if (_save != null && !_save(_activeDirectory.IsChecked == true ? ActiveDirectoryValue : string.Empty, out errorMessage))
            {
                MessageBox.Show(Window.GetWindow(this), errorMessage, "Validation system", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }

    public class ActiveDirectoryRulesDatagridViewModel : ViewModelBase
    {
        private ObservableCollection<ADRule> _rules;
        private ADRule _selectedRule;

        public ObservableCollection<ADRule> Rules
        {
            get => _rules;
            set
            {
                _rules = value;
                OnPropertyChanged(nameof(Rules));
            }
        }

        public ADRule SelectedRule
        {
            get => _selectedRule;
            set
            {
                _selectedRule = value;
                OnPropertyChanged(nameof(SelectedRule));
                ReevaluateAllCommands();
            }
        }

        public CommandBase AddRuleCommand { get; set; }

        public CommandBase EditRuleCommand { get; set; }

        public CommandBase DeleteRuleCommand { get; set; }
    }

    public class ActiveDirectoryRulesDatagrid : UserControl
    {
        private readonly DataGrid _grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false };
        private readonly ActiveDirectoryRulesDatagridViewModel _viewModel = new ActiveDirectoryRulesDatagridViewModel();

        public ActiveDirectoryRulesDatagrid()
        {
            _grid.Columns.Add(new DataGridTextColumn { Header = "Domain", Binding = new System.Windows.Data.Binding(nameof(ADRule.Domain)) });
            _grid.Columns.Add(new DataGridTextColumn { Header = "Group", Binding = new System.Windows.Data.Binding(nameof(ADRule.Group)) });
            _grid.SelectionChanged += (sender, e) => _viewModel.SelectedRule = _grid.SelectedItem as ADRule;
            _viewModel.AddRuleCommand = new DelegateCommand<object>(param =>
            {
                var rule = new ADRule { Domain = string.Empty, Group = string.Empty };
                _viewModel.Rules?.Add(rule);
                _grid.SelectedItem = rule;
                _grid.BeginEdit();
            });
            _viewModel.EditRuleCommand = new DelegateCommand<object>(param => _viewModel.SelectedRule != null, param => _grid.BeginEdit());
            _viewModel.DeleteRuleCommand = new DelegateCommand<object>(param => _viewModel.SelectedRule != null, param => _viewModel.Rules?.Remove(_viewModel.SelectedRule));
            DataContext = _viewModel;
            Content = _grid;
        }

        public void Init(ObservableCollection<ADRule> rules)
        {
            _viewModel.Rules = rules;
            _grid.ItemsSource = rules;
        }
    }
}
