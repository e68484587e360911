// The main window's ribbon and backstage controls that its XAML (FluentNotepadWindow.xaml) joins to
// the code the editor has for them: options, references, the SPARQL and reference panes, Protégé,
// the profile checks, the materialization mode, the diagram tab and the R plug-ins; and what these
// work with, set up as the window loads.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using FluentEditor2015.RBox.RPlugins;
using Lordario.Configuration;
using Lordario.Executing.HermiTClient;

namespace FluentEditor2015
{
    public partial class FluentEditor2Window
    {
        /// <summary>
        /// Sets up what the ribbon's tools work with: the reference tree, the Protégé bridge (and
        /// its server while the plug-in is enabled), the R engine and the R plug-ins, a button each
        /// in the R plug-ins group.
        /// </summary>
        private void InitializeTools()
        {
            referenceExplorerView.assertedRefElementView.ItemsSource = referenceElemsRoot;
            pipe_FE = new Class_FE_Protege(this);
            startProtegePlugin();
            RplugFact = new RPluginFactory();
            Rplugins = new Dictionary<string, RPlugin>();
            try
            {
                rBox.SetRInstance();
                Rplugins = RplugFact.LoadPlugins(this);
            }
            catch (Exception ex)
            {
                SetRLordarioStatus(RLordarioStatus.Error, "The R engine couldn't be started: " + ex.Message);
            }
            foreach (var plugin in Rplugins.Values)
            {
                string name = plugin.Name;
                var button = new Fluent.Button { Header = name, ToolTip = plugin.Description, SizeDefinition = "Middle" };
                button.Click += (s, e) =>
                {
                    // one script at a time, as "Draw this reference!" runs them
                    if (RPluginFactory.EngineBlock.GetState() == EngineBlock.States.IsRunning)
                        MessageBox.Show(this, "An script is already executing in background, please wait until it's done!");
                    else
                        RPluginRun(name, null);
                };
                RpluginsToolBox.Items.Add(button);
            }
        }

        #region options, references, panes
        private void optionsButton_Click(object sender, RoutedEventArgs e)
        {
            new OptionsWindow(this) { Owner = this }.ShowDialog();
        }

        private void buttonEditExternalReferences_Click(object sender, RoutedEventArgs e)
        {
            new EditReferencesWindow(this).ShowDialog();
        }

        private void RefExplorerButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneRefElemList);
        }

        private void sparqlButton_Click(object sender, RoutedEventArgs e)
        {
            displayAnchorable(paneSparqlQuery);
        }

        /// <summary>A reference in the reference tree: "[prefix] namespace", then its names by kind.</summary>
        private void ShowRefElement(string key, Lordario.ReferenceManager.ReferenceTags tags)
        {
            var node = new RefNodeTotal(RefElementName(key)) { Groups = new ObservableCollection<RefNodeGroup>() };
            foreach (var kind in new[] { Tuple.Create("Concepts", tags.concepts), Tuple.Create("Roles", tags.roles), Tuple.Create("Data roles", tags.dataroles),
                Tuple.Create("Instances", tags.instances), Tuple.Create("Datatypes", tags.datatypes) })
                if (kind.Item2.Count > 0)
                {
                    var group = new RefNodeGroup(kind.Item1);
                    foreach (var member in kind.Item2.OrderBy(m => m))
                        group.Members.Add(member);
                    node.Groups.Add(group);
                }
            HideRefElement(key);
            referenceElemsRoot[0].Refs.Add(node);
        }

        private void HideRefElement(string key)
        {
            var refs = referenceElemsRoot[0].Refs;
            refs.Remove(refs.FirstOrDefault(r => r.Namespace == RefElementName(key)));
        }

        /// <summary>The tree's name of a reference key ("prefix\nnamespace\nlocation").</summary>
        private static string RefElementName(string key)
        {
            var parts = key.Split('\n');
            return "[" + parts[0] + "] " + (parts.Length > 1 ? parts[1] : "");
        }
        #endregion

        #region Protégé
        private void btnExportToProtege_Click(object sender, RoutedEventArgs e)
        {
            pipe_FE.startThread(true);
        }

        private void btnImportFromProtege_Click(object sender, RoutedEventArgs e)
        {
            pipe_FE.startThread(false);
        }
        #endregion

        #region profiles and materialization mode
        private void validateButton_Click(object sender, RoutedEventArgs e)
        {
            reasonerControl.DoValidate();
        }

        private void rlPlusModeButton_Click(object sender, RoutedEventArgs e)
        {
            reasonerControl.validateProfile(ProfileValidationOptions.OWL_RL_PLUS);
        }

        private void rlModeButton_Click(object sender, RoutedEventArgs e)
        {
            reasonerControl.validateProfile(ProfileValidationOptions.OWL_RL);
        }

        private void elModeButton_Click(object sender, RoutedEventArgs e)
        {
            reasonerControl.validateProfile(ProfileValidationOptions.OWL_EL);
        }

        /// <summary>OWL-DL or OWL-RL+ materialization: the button clicked is the mode, the other one is released.</summary>
        private void MaterializationMode_Click(object sender, RoutedEventArgs e)
        {
            bool dl = sender == MaterializationModeDl;
            MaterializationMode = dl ? ReasoningConfiguration.OWLDL : ReasoningConfiguration.OWL_RL_PLUS;
            MaterializationModeDl.IsChecked = dl;
            MaterializationModeRl.IsChecked = !dl;
        }
        #endregion

        #region diagram tab
        /// <summary>Runs act on the diagram of the active diagram tab (none: nothing).</summary>
        private void OnActiveDiagram(Action<DiagramViewControl> act)
        {
            var diagram = getDiagramViewControl();
            if (diagram != null)
                act(diagram);
        }

        private void btnDiagram_SaveAsImage_Click(object sender, RoutedEventArgs e)
        {
            OnActiveDiagram(d => d.displayGraphControl.SaveAsImage());
        }

        private void btnDiagram_SaveAsVector_Click(object sender, RoutedEventArgs e)
        {
            OnActiveDiagram(d => d.displayGraphControl.SaveAsVector());
        }

        private void btnDiagram_DoLayout_Click(object sender, RoutedEventArgs e)
        {
            OnActiveDiagram(d => d.displayGraphControl.Layout());
        }

        /// <summary>Materializes the knowledge, then draws the document diagram from the materialized graph.</summary>
        private void btnDiagram_Materialize_Click(object sender, RoutedEventArgs e)
        {
            reasonerControl.ExecuteReasoner(modalities => reasonerControl.Materialize(), UpdateDiagramWindowGraph);
        }

        /// <summary>Draws the active diagram again, with the options of the diagram tab.</summary>
        private void btnDiagram_Refresh_Click(object sender, RoutedEventArgs e)
        {
            OnActiveDiagram(d => d.Initialize(this));
        }

        /// <summary>Hierarchical or force-directed layout: the button clicked is the layout, the other one is released.</summary>
        private void btnLayout_Click(object sender, RoutedEventArgs e)
        {
            _btnLayoutForceSelected = sender == btnLayoutForce;
            btnLayoutForce.IsChecked = _btnLayoutForceSelected;
            btnLayoutHierarchical.IsChecked = !_btnLayoutForceSelected;
            OnActiveDiagram(d =>
            {
                if (_btnLayoutForceSelected)
                    d.displayGraphControl.SetForceDirectedLayout();
                else
                    d.displayGraphControl.SetHierarchicalLayout();
            });
        }
        #endregion
    }
}
