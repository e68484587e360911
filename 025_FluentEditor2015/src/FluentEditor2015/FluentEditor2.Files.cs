// The main window's document jobs that its pieces call and none defines (see FluentEditor2.Members.cs):
// new, save, save as (CNL, OWL/XML, RDF/XML, HTML), import OWL, the reference and status bar
// updates and the window's dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using FluentEditor2015.Backstage;
using FluentEditor2015.LordarioInterop;
using FluentEditor2015.UserSupport;
using Lordario.ARS;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Configuration;
using static Drasatro.CnlEditorControl;
using Forms = System.Windows.Forms;

namespace FluentEditor2015
{
    public partial class FluentEditor2Window
    {
        /// <summary>A reference the reference parser is to load or drop.</summary>
        internal class ReferenceCommand
        {
            public enum Action { Load, Unload }
            public Action DoAction;
            public string Prefix;
            public string Namespace;
            public string Ontology;
        }

        /// <summary>The references' status and the prefixes found ambiguous.</summary>
        internal class ReferencesBookkeeping
        {
            public ReferenceStatus RefStatus = ReferenceStatus.OK;
            public List<string> AmbiguousRefs = new List<string>();
        }

        #region new, save, save as
        /// <summary>Empties the window for a new document (asking first to save a changed one). False when the user cancels.</summary>
        public bool SetupNew()
        {
            if (!AskToSaveChanges()) return false;
            Cleanup();
            CnlEditorControl.Text = "";
            CnlEditorControl.AssumeNotModifiedNow();
            setFileName(null, App.GetEmptyDocumentName());
            wasUserWarned = false;
            return true;
        }

        /// <summary>Yes saves, No goes on, Cancel stops; an unchanged document goes on.</summary>
        private bool AskToSaveChanges()
        {
            if (CnlEditorControl == null || !CnlEditorControl.IsModified) return true;
            var r = MessageBox.Show(this, "Do you want to save the changes to " + DocumentName + "?", "Fluent Editor", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (r == MessageBoxResult.Cancel) return false;
            if (r == MessageBoxResult.Yes) return FilePath == null ? SaveAs() : SaveFile(FilePath, true);
            return true;
        }

        /// <summary>A new document with a template's text.</summary>
        public void CreateNewFromTemplate(BackstageNewControl.DocumentTemplate template)
        {
            if (!SetupNew()) return;
            if (template.TemplateFilePath != null && File.Exists(template.TemplateFilePath))
                CnlEditorControl.Text = File.ReadAllText(template.TemplateFilePath, Encoding.UTF8);
        }

        /// <summary>
        /// The document's text as a .encnl file holds it: the sentences, then the annotations.
        /// </summary>
        internal string GetDocumentFileText()
        {
            var text = CnlEditorControl.Text;
            var annots = annotMan == null ? "" : annotMan.SerializeAnnotations();
            return string.IsNullOrEmpty(annots) ? text : text.TrimEnd() + Environment.NewLine + Environment.NewLine + annots;
        }

        /// <summary>
        /// Writes the document to fn. An unregistered editor refuses to write a document of more
        /// than LicenseManager.MAX_LINE_NUMBER sentences. setAsCurrent makes fn the document's file
        /// (title, recent files, not modified).
        /// </summary>
        internal bool SaveFile(string fn, bool setAsCurrent, bool showErrors = true)
        {
            if (!LicenseManager.Manager.IsRegistered && !LicenseManager.IsWithinTrialLimit(tools.splitSentences(CnlEditorControl.Text).ToList()))
            {
                if (showErrors)
                    new UnregisteredUserWarning(this, "Saving a file with more than " + LicenseManager.MAX_LINE_NUMBER + " CNL sentences is allowed only to registered users.").ShowDialog();
                return false;
            }
            try
            {
                File.WriteAllText(fn, GetDocumentFileText(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                if (showErrors)
                    MessageBox.Show(this, ex.Message, "Cannot save the file", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (setAsCurrent)
            {
                setFileName(fn, Path.GetFileName(fn));
                CnlEditorControl.AssumeNotModifiedNow();
                AddToRecentFiles(fn);
                AutoRecovery.AtomicClearRecoveryEntry(this);
            }
            return true;
        }

        /// <summary>Asks for a file and saves the document there, as CNL, OWL/XML, RDF/XML or HTML by the chosen filter.</summary>
        internal bool SaveAs()
        {
            saveFileDialog.FileName = FilePath ?? DocumentName;
            if (saveFileDialog.ShowDialog() != Forms.DialogResult.OK) return false;
            switch (saveFileDialog.FilterIndex)
            {
                case 2: return SaveAsOwl(saveFileDialog.FileName, false);
                case 3: return SaveAsOwl(saveFileDialog.FileName, true);
                case 4:
                case 5: return SaveHtml(saveFileDialog.FileName);
                default: return SaveFile(saveFileDialog.FileName, true);
            }
        }

        /// <summary>Saves a never-saved document under its name in the temporary folder (for sending by e-mail).</summary>
        internal bool SaveAsTmp()
        {
            return SaveFile(Path.Combine(Path.GetTempPath(), documentName), false);
        }

        internal bool SaveAsOWLXML()
        {
            saveOwlDialog.FilterIndex = 2;
            return saveOwlDialog.ShowDialog() == Forms.DialogResult.OK && SaveAsOwl(saveOwlDialog.FileName, true);
        }

        internal bool SaveAsRDF()
        {
            saveOwlDialog.FilterIndex = 1;
            return saveOwlDialog.ShowDialog() == Forms.DialogResult.OK && SaveAsOwl(saveOwlDialog.FileName, false);
        }

        internal bool SaveAsHtml()
        {
            return saveHtmlFileDialog.ShowDialog() == Forms.DialogResult.OK && SaveHtml(saveHtmlFileDialog.FileName);
        }

        /// <summary>An export is a save: an unregistered editor refuses it past the trial limit.</summary>
        bool MayExport()
        {
            if (LicenseManager.Manager.IsRegistered || LicenseManager.IsWithinTrialLimit(tools.splitSentences(CnlEditorControl.Text).ToList()))
                return true;
            new UnregisteredUserWarning(this, "Exporting a file with more than " + LicenseManager.MAX_LINE_NUMBER + " CNL sentences is allowed only to registered users.").ShowDialog();
            return false;
        }

        bool SaveAsOwl(string fn, bool owlXml)
        {
            if (!MayExport()) return false;
            try
            {
                File.WriteAllText(fn, GetOWLXML(owlXml, null, false), Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Cannot export the file", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        bool SaveHtml(string fn)
        {
            if (!MayExport()) return false;
            try
            {
                var lines = tools.splitSentences(CnlEditorControl.Text).Select(l => l.text).ToArray();
                File.WriteAllText(fn, "<html><head><meta charset=\"utf-8\"/><title>" + System.Net.WebUtility.HtmlEncode(Path.GetFileNameWithoutExtension(fn)) + "</title><style>.k { color: blue; }</style></head><body>"
                    + Lordario.CNLClientUtils.Instance.Cnl2Html(lines) + "</body></html>", Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Cannot export the file", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>The document as OWL (OWL/XML or RDF/XML), its annotations included.</summary>
        public string GetOWLXML(bool owlXml, string externalExtension, bool forProtege)
        {
            var par = tools.GetEN2DLAst(CnlEditorControl.Text, true, false, null);
            var annots = new Paragraph(null);
            if (annotMan != null)
                foreach (var kv in annotMan.getDLAnnotationAxioms())
                    annots.Statements.AddRange(kv.Value.Cast<Statement>());
            return Lordario.OwlIntegration.OWLConverter.GetOWLXML(par, annots, owlXml, externalExtension ?? "", GetInvOwlMapping(), GetDefaultNamespace(),
                getFEpfx2nsManager(false, null, false), null, null, "Fluent Editor");
        }
        #endregion

        #region import
        /// <summary>Imports an ontology (asks for it in the import dialog) into a new document.</summary>
        internal void ImportOWL()
        {
            var dlg = new NewImportDialog(this, ReferenceManager, tools, "");
            if (dlg.ShowDialog() != true) return;
            ParseOWL(dlg.DefaultNamespace, dlg.dlast, dlg.AllReferences, dlg.DirectImports, dlg.ReferencesProblem, null, true);
        }

        /// <summary>Puts an imported ontology in the window as CNL: the namespace and reference lines, then its sentences.</summary>
        public void ParseOWL(string defaultNamespace, Paragraph dlast, IDictionary<string, string> allReferences, IDictionary<string, string> directImports,
            bool referencesProblem, string fileName, bool asNewDocument)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(defaultNamespace))
                sb.AppendLine("Namespace: '" + defaultNamespace + "'.");
            if (allReferences != null && allReferences.Count > 0)
            {
                sb.Append("References:");
                foreach (var r in allReferences)
                {
                    // "[pfx] 'location' ('namespace')", or "[pfx] 'namespace'" when it is its own location
                    string location;
                    if (directImports != null && directImports.TryGetValue(r.Value, out location) && location != r.Value)
                        sb.Append(" [" + r.Key + "] '" + location + "' ('" + r.Value + "')");
                    else
                        sb.Append(" [" + r.Key + "] '" + r.Value + "'");
                }
                sb.AppendLine(".");
            }
            if (dlast != null && dlast.Statements.Count > 0)
                sb.AppendLine(tools.GetENDLFromAst(dlast, false, null));
            if (asNewDocument)
            {
                Cleanup();
                setFileName(null, fileName ?? App.GetEmptyDocumentName());
            }
            CnlEditorControl.Text = sb.ToString();
            if (referencesProblem)
                SetReferenceImportStatus(ReferenceStatus.Warning, "Some references could not be loaded.");
        }

        /// <summary>Opens a file in this window (the recovered copy when recovery is set).</summary>
        public void chooseActionOnFileOpen(string fileName, bool recovery)
        {
            if (recovery && AutoRecovery.FilesToRecoverDict.ContainsKey(fileName))
            {
                ReadFile(AutoRecovery.FilesToRecoverDict[fileName]);
                setFileName(fileName, Path.GetFileName(fileName));
                return;
            }
            if (OpenRecentFile(fileName))
                AddToRecentFiles(fileName);
        }

        /// <summary>Adds and removes sentences (each a line of the texts).</summary>
        public void KnowledgeModify(string toAdd, string toRemove)
        {
            var lines = CnlEditorControl.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
            foreach (var r in toRemove.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                lines.Remove(r);
            foreach (var a in toAdd.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                if (!lines.Contains(a)) lines.Add(a);
            CnlEditorControl.Text = string.Join("\r\n", lines);
        }
        #endregion

        #region references
        private void SetReferenceImportStatus(ReferenceStatus status, string message)
        {
            SetRefsStatus(status);
            referenceStatusText.ToolTip = string.IsNullOrEmpty(message) ? null : message;
            referenceStatusText.Text = status == ReferenceStatus.OK ? "References: OK" : "References: " + status;
        }

        /// <summary>
        /// Keeps the tags of a loaded reference (under "prefix\nnamespace\nlocation", the key its
        /// removal looks for) and shows it in the reference tree.
        /// </summary>
        private void UpdateTags(string prefix, string ns, string ontology, Lordario.ReferenceManager.ReferenceTags tags, bool direct)
        {
            string key = prefix + "\n" + ns + "\n" + ontology;
            lock (concurrentActiveTagsLock)
            {
                concurrentActiveTags[key] = tags;
                if (direct) ActiveReferences.Add(prefix);
            }
            Dispatcher.BeginInvoke(new Action(() => ShowRefElement(key, tags)));
        }

        private void deleteRefElement(string key)
        {
            lock (concurrentActiveTagsLock)
            {
                concurrentActiveTags.Remove(key);
                ActiveReferences.Remove(key.Split('\n')[0]);
            }
            HideRefElement(key);
        }

        /// <summary>Loads the clicked reference (again).</summary>
        private void ValidateReference(ReferenceClickEventArgs e, bool addToCollection)
        {
            lock (ReferenceParserMonitor)
            {
                ReferenceQueue.Enqueue(new ReferenceCommand { DoAction = ReferenceCommand.Action.Load, Prefix = e.Prefix, Namespace = e.Namespace, Ontology = e.OntologyUri });
                System.Threading.Monitor.PulseAll(ReferenceParserMonitor);
            }
        }

        /// <summary>True when no reference is being loaded; else tells the user to wait.</summary>
        public bool ReferencesAreReady()
        {
            if (GetRefsStatus() != ReferenceStatus.Processing) return true;
            MessageBox.Show(this, "The references are being loaded. Please wait.", "References", MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }
        #endregion

        #region status bar
        public void SetLordarioStatus(LordarioStatus status, string message = null)
        {
            lordarioStatusText.Text = "Lordario: " + status;
            if (message != null) lordarioStatusText.ToolTip = message;
        }

        public void SetRLordarioStatus(RLordarioStatus status, string message, int progress = 0)
        {
            StatusBarItemRLordario.Visibility = Visibility.Visible;
            RLordarioStatusText.Text = "R: " + status;
            RLordarioStatusText.ToolTip = message;
        }

        public void SetValidationResultStatusBar(bool? isWithinProfile, ReasoningConfiguration profile)
        {
            RlValidationStatusText.Text = isWithinProfile == null ? "" : (isWithinProfile.Value ? "Within " : "Not within ") + profile;
        }

        /// <summary>Marks the checked sentences in the editor (none given: clears the marks).</summary>
        public void HighlightValidateResults(HashSet<string> ok = null, HashSet<string> hint = null, HashSet<string> warn = null, HashSet<string> err = null,
            Dictionary<string, SortedSet<string>> msgs = null, HashSet<string> erroneous = null, HashSet<string> unsupported = null, Dictionary<string, SortedSet<string>> validated = null)
        {
            CnlEditorControl.SetValidMarkers(ok, hint, warn, err, msgs, erroneous, validated, unsupported);
        }

        public void NotifyException(string message)
        {
            exceptionStatusItem_Text.Text = message;
        }
        #endregion

        #region windows
        public void CloseBackstage()
        {
            ribbonBackstage.IsOpen = false;
        }

        public void ShowHelp()
        {
            HelpWindow.ShowHelp(HelpWindow.HelpTopic.Main);
        }

        WelcomeHelpPane welcomeWindow;
        public WelcomeHelpPane getWelcomeWindow() { return welcomeWindow; }

        public void createWelcomeWindow()
        {
            var pane = new WelcomeHelpPane();
            welcomeWindow = pane;
            pane.IsVisibleChanged += (s, e) => { if (!pane.IsVisible && welcomeWindow == pane) welcomeWindow = null; };
            pane.AddToLayout(dockManager, Xceed.Wpf.AvalonDock.Layout.AnchorableShowStrategy.Most);
        }

        /// <summary>Shows the documents that can be recovered after a crash.</summary>
        private void createRecoveryWindow()
        {
            RecoveryPane.GenerateRecoveries(AutoRecovery.FilesToRecoverDict);
            if (RecoveryPane.recFiles.Count > 0)
                new RecoveryPane { Owner = this }.Show();
        }

        /// <summary>Runs an R plug-in on the names.</summary>
        private void RPluginRun(string pluginName, string content)
        {
            FluentEditor2015.RBox.RPlugins.RPlugin plugin;
            if (Rplugins != null && pluginName != null && Rplugins.TryGetValue(pluginName, out plugin))
                plugin.Run(content);
        }
        #endregion
    }
}
