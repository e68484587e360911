// The dialog of a failed or cancelled import: lists the errors and
// exceptions of the ontology import and says whether it failed or was cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2015
{
    /// <summary>
    /// A WPF window, built in code, that shows an import's status line above a list of problem
    /// texts, with a Close button at the bottom. Callers fill the list through LoadErrors and
    /// LoadExceptions, which adds only each exception's message. They switch the status from
    /// "Importing..." with MutateToFailed or MutateToCancelled. Nothing clears the list, so
    /// repeated loads append.
    /// </summary>
    public class MissingImportDialog : Window
    {
        readonly TextBlock state = new TextBlock { Margin = new Thickness(8), Text = "Importing..." };
        readonly ListBox problems = new ListBox { Margin = new Thickness(8) };

        public MissingImportDialog()
        {
            Title = "Import";
            Width = 500;
            Height = 300;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // IsCancel lets Escape press this button as well as a click.
            var close = new Button { Content = "Close", Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true };
            close.Click += (s, e) => Close();
            var panel = new DockPanel();
            DockPanel.SetDock(state, Dock.Top);
            DockPanel.SetDock(close, Dock.Bottom);
            // Order of adding matters: the DockPanel fills its remaining space with its last
            // child, so problems, added last, takes the middle between the docked status and
            // button.
            panel.Children.Add(state);
            panel.Children.Add(close);
            panel.Children.Add(problems);
            Content = panel;
        }

        public void LoadErrors(IEnumerable<string> errors)
        {
            foreach (var e in errors) problems.Items.Add(e);
        }

        public void LoadExceptions(IEnumerable<Exception> exceptions)
        {
            foreach (var e in exceptions) problems.Items.Add(e.Message);
        }

        public void MutateToFailed()
        {
            state.Text = "The import failed.";
        }

        public void MutateToCancelled()
        {
            state.Text = "The import was cancelled.";
        }
    }
}
