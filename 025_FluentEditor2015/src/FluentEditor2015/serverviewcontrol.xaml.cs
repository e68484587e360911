/*
 * Provides a panel for adding terms to the current module's signature, with autocompletion from a
 * Lordario server and a tag list that shows the signature. The owning window must be supplied
 * through Initialize before any property or handler runs, because all of them read the connection
 * and module manager through it. Typing in the hinted text box calls GetHintsForText, which asks
 * the server for completions and stores their kinds in nameKind. A search click then reads that
 * map to choose an EntityKind and passes the term to addToModule. addToModule downloads the module
 * and updates the tags, highlighting, signature and taxonomy browser.
 */
namespace FluentEditor2015
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using Drasatro;
    using System.Text.RegularExpressions;
    using Lordario.Client;
    using static Lordario.CNL.EN.endict;
    using FluentEditor2015.LordarioInterop;
    using static FluentEditor2015.TaxonomyBrowser;
    using Lordario.ARS;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for ServerViewControl.xaml
    /// </summary>
#pragma warning disable 1591

    public partial class ServerViewControl : System.Windows.Controls.UserControl, IHintsProvider
    {
        /// <summary>
        /// Unlike LordarioCl, this property has no null checks.
        /// </summary>
        private string lordarioEndpoint
        {
            get
            {
                return fluentWnd.currentModuleManager.connData.lordarioEndpoint;
            }
        }

        /// <summary>
        /// Returns the connection's client, or null if the module manager, its connection data or
        /// the client is missing. When a client exists, it also registers that client with the
        /// shared CNLClientUtils instance, so reading this property before calling CNLClientUtils
        /// makes sure the utilities use the current connection.
        /// </summary>
        private ILordarioClient LordarioCl
        {
            get
            {
                if (fluentWnd.currentModuleManager != null && fluentWnd.currentModuleManager.connData != null &&  fluentWnd.currentModuleManager.connData.Lordario != null)
                {
                    Lordario.CNLClientUtils.Instance.setLordarioClient(fluentWnd.currentModuleManager.connData.Lordario);

                    return fluentWnd.currentModuleManager.connData.Lordario;

                }
                else return null;

            }
        }
        private static string initialString = "Who-Or-What is ";

        private string _dbName;
        /// <summary>
        /// Reads the database name from the connection each time and caches it in _dbName,
        /// replacing the cached value whenever the connection's name differs.
        /// </summary>
        private string DbName
        {
            get
            {
                if (_dbName == null || _dbName != fluentWnd.currentModuleManager.connData.dbName)
                {
                    _dbName = fluentWnd.currentModuleManager.connData.dbName;
                }
                return _dbName;
            }
        }

        private FluentEditor2Window fluentWnd;

        string _selectedEntity;

        /// <summary>
        /// Tag clicks and removals are wired here, and AllowUIRemovingTags is false, so the tag
        /// list itself does not let the user remove a signature element. kindForm gets eight
        /// "kind:wordform" strings; only the EntityKind part is lowercased, giving for example
        /// "role:Noun". They are passed to every autocomplete request.
        /// </summary>
        public ServerViewControl()
        {
            InitializeComponent();
            ctrlTags.OnTagClicked += ctrlTags_OnTagClicked;
            ctrlTags.OnTagRemoved += ctrlTags_OnTagRemoved;
            this.ctrlTags.AllowUIRemovingTags = false;
            this.kindForm = new List<string>() { EntityKind.Role.ToString().ToLower() + ":" + WordKind.Noun + "",
    EntityKind.Role.ToString().ToLower() + ":" + WordKind.Adverb + "",
    EntityKind.Role.ToString().ToLower() + ":" + WordKind.Adjective + "",
    EntityKind.Verb.ToString().ToLower() + ":" + WordKind.Noun + "",
    EntityKind.Verb.ToString().ToLower() + ":" + WordKind.Adverb + "",
    EntityKind.Verb.ToString().ToLower() + ":" + WordKind.Adjective + "",
    EntityKind.Concept.ToString().ToLower() + ":" + WordKind.VerbPart + "",
    EntityKind.Individual.ToString().ToLower() + ":" + WordKind.VerbPart + ""};
        }

        /// <summary>
        /// Stores the owner window and connects the hinted text box to this control as its hint
        /// provider and to the search and Esc handlers.
        /// </summary>
        public void Initialize(FluentEditor2Window owner)
        {
            this.fluentWnd = owner;
            this.hintedTexBox.Initialize(this);
            this.hintedTexBox.SearchClick += hintedTexBox_SearchClick;
            this.hintedTexBox.OnEsc += hintedTexBox_OnEsc;
        }

        private void ClearAllText()
        {
           
        }

        /// <summary>
        /// Returns an empty array when there is no client or the connection is not connected.
        /// Otherwise it asks for up to 10 completions and removes the "&lt;natural number&gt;"
        /// entry. Each completion replaces the word being typed, so the result is full lines of
        /// text. Calling this also overwrites nameKind, which hintedTexBox_SearchClick reads later.
        /// </summary>
        object[] IHintsProvider.GetHintsForText(string text)
        {
            if (this.LordarioCl == null)
            {
                return new string[0];
            }
            else
            {
                // Turns non-breaking spaces into ordinary spaces so that text copied in with
                // U+00A0 still splits into words at the space search in RemoveLastWordPart.
                text = text.Replace('\u00A0',' ');
                List<string> autoCompleteList = new List<string>();
                if (fluentWnd.currentModuleManager.connData.IsConnected)
                {

                    List<string> completions = Lordario.CNLClientUtils.Instance.GetAutoComplete(DbName, text, 10, kindForm, out nameKind);
                    if(completions != null && completions.Contains("<natural number>"))
                    {
                        completions.Remove("<natural number>");
                    }
                    if (completions != null && completions.Count > 0)
                    {

                        string RemoveText = RemoveLastWordPart(text);
                        foreach (string hint in completions)
                        {
                            autoCompleteList.Add(RemoveText + hint);
                        }
                    }
                }

                return autoCompleteList.ToArray();
            }
        }

        /// <summary>
        /// Returns the text up to and including the last space that lies outside quotes. The regex
        /// uses up any closed "..." or '...' sections and captures the unquoted tail. For example,
        /// with Tom is "x y" and ca the tail " and ca" begins at 12 and its last space is at 4, so
        /// 17 characters are kept: Tom is "x y" and . If the tail contains no space, LastIndexOf
        /// returns -1 and only the text before the tail is kept.
        /// </summary>
        private string RemoveLastWordPart(string text)
        {
            string Exp = "([^\"']*((\"[^\"]*\")|('[^']*')))*(?<unquoted>[^\"']*)";
            string Keyword = text;
            System.Text.RegularExpressions.Regex parser = new System.Text.RegularExpressions.Regex(Exp, System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
            System.Text.RegularExpressions.Match m = parser.Match(Keyword);
            Group txtunquoted = m.Groups["unquoted"];
            int lindex = txtunquoted.Index + txtunquoted.Value.LastIndexOf(" ") + 1;
            string remove = text.Substring(0, lindex);
            return remove;
        }

        /// <summary>
        /// Adds a term to the module signature and loads its knowledge from the server. Empty text,
        /// terms that already have a tag, and CNL keywords get only an information box or nothing
        /// at all. Concepts are prefixed with "a " unless they already begin with "a " or "an ".
        /// The method stops quietly if the signature already holds the word for that kind.
        /// </summary>
        public void addToModule(string selectedItem, EntityKind kind)
        {
            try
            {
                if (!string.IsNullOrEmpty(selectedItem) && !ctrlTags.HasTag(selectedItem) && !fluentWnd.tools.IsKeyword(selectedItem))
                {
                    if (kind == EntityKind.Concept)
                        if (!selectedItem.StartsWith("a ") && !selectedItem.StartsWith("an "))
                            selectedItem = "a " + selectedItem;
                    if (fluentWnd.currentModuleManager.IsWordInSignature(selectedItem, kind))
                        return;

                    fluentWnd.SetLordarioStatus(LordarioStatus.Processing , "Downloading module for " + selectedItem);
                    object[] res;
                    // On success, res holds four items in fixed order: the signature elements, the
                    // changes grouped by ChangeType, an AnnotationManager and a
                    // CnlReferenceManager. The casts below rely on that order.
                    if (fluentWnd.currentModuleManager.downloadModuleWaitBox(fluentWnd, selectedItem, out res, false))
                    {
                        List<string> SigElements = (List<string>)res[0];
                        Dictionary<ChangeType, List<string>> changes = (Dictionary<ChangeType, List<string>>)res[1];
                        Lordario.CNL.AnnotationManager AnnMan = (Lordario.CNL.AnnotationManager)res[2];
                        Lordario.Client.CnlReferenceManager RefMan = (CnlReferenceManager)res[3];
                        ctrlTags.AddTag(selectedItem);
                        fluentWnd.currentModuleManager.addFlexiToHighlighting(selectedItem, kind);
                        fluentWnd.currentModuleManager.addToSignature(selectedItem, kind);
                        fluentWnd.CnlEditorControl.HighlightAll();
                        fluentWnd.curTaxonomyBrowser.SetInModule(selectedItem, kind);

                        // The sync state is updated only when something was added locally or
                        // remotely. Otherwise the user is told the term brought no new knowledge,
                        // although the tag, highlighting and signature entry were already added
                        // above.
                        if (changes.ContainsKey(ChangeType.AddedLocally) || changes.ContainsKey(ChangeType.AddedRemotely))
                        {
                            fluentWnd.currentModuleManager.setCurrentSyncState(SigElements, AnnMan, RefMan, changes);
                        }
                        else
                        {
                            MessageBox.Show(fluentWnd, "Adding " + selectedItem + " to the signature did not add new knowledge to your current module", "Nothing to add", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(selectedItem) && ctrlTags.HasTag(selectedItem))
                {
                    MessageBox.Show(fluentWnd, "The element " + selectedItem + " is already in the current module signature.", "Already in the module", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else if (!string.IsNullOrEmpty(selectedItem) && fluentWnd.tools.IsKeyword(selectedItem))
                {
                    MessageBox.Show(fluentWnd, "The element " + selectedItem + " is a CNL keyword and cannot be added to the module.", "Cannot add a CNL keyword", MessageBoxButton.OK, MessageBoxImage.Information);
                }



            }
            catch (System.TimeoutException tex)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("the connection to Lordario timeout.");
                }));
            }
            catch (System.Exception ex)
            {
                fluentWnd.currentModuleManager.connData.NotifyConnectionException(ex);

                this.Dispatcher.BeginInvoke(new System.Action(delegate()
                {
                    MessageBox.Show("An exception occured while downloading the new module: " + ex.Message + ".");
                }));
            }



        }

        /// <summary>
        /// This method is called when a search is requested in the hinted text box.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event data.</param>
        private void hintedTexBox_SearchClick(object sender, EventArgs e)
        {
            HintedTextBox hinter = (HintedTextBox)sender;
            string name = hinter.Text;

            // Blank or whitespace-only input leaves the box unchanged. Any other input clears the
            // box before the term is added.
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(name.Trim()))
            {
                return;
            }
            else
                hinter.Text = "";

            // Starts as Concept. If nameKind holds the name and its kind string parses to an
            // EntityKind (case-insensitive), that value is used. If it fails to parse, Concept is
            // kept. When the parse succeeds or the name is not in the map, a name starting with an
            // uppercase letter becomes Individual, so "Mary" with no map entry is added as an
            // Individual.
            EntityKind selectedKind = EntityKind.Concept;
            if (nameKind != null && nameKind.ContainsKey(name) && !Enum.TryParse<EntityKind>(nameKind[name], true, out selectedKind))
            {
                selectedKind = EntityKind.Concept;
            }
            else if(Char.IsUpper(name[0]))
            {
                selectedKind = Lordario.ARS.EntityKind.Individual;
            }
            addToModule(name, selectedKind);
        }

        /// <summary>
        /// Rebuilds the tag list from the module manager's Signature, removing all existing tags
        /// first so that none are left over.
        /// </summary>
        public void refreshSignature()
        {
            ctrlTags.ClearAll();
            foreach (string elem in fluentWnd.currentModuleManager.Signature)
            {
                ctrlTags.AddTag(elem);
            }
        }

        void hintedTexBox_OnEsc(object sender, EventArgs e)
        {
            this.hintedTexBox.Text = "";
        }

        List<string> kindForm;
        Dictionary<string, string> nameKind;

        /// <summary>
        /// Removes the term named by the tag from the module manager's signature.
        /// </summary>
        private void ctrlTags_OnTagRemoved(object sender, string e)
        {

            fluentWnd.currentModuleManager.removeFromSignature(e);


        }

        /// <summary>
        /// Removes a leading "a " or "an " so that "an apple" is reported as "apple". It then
        /// raises Selections with that name as a Concept and remembers it for the later
        /// UnSelections raised by MainGrid_LostFocus.
        /// </summary>
        private void ctrlTags_OnTagClicked(object sender, string e)
        {
            string name = e.StartsWith("a ") ? e.Substring(2) : e.StartsWith("an ") ? e.Substring(3) : e;

            if (Selections != null)
            {
                Selections(this, new ListViewEventArgs() { selections = new HashSet<string>() { name }, kind = EntityKind.Concept });

            }

            lastSelected = name;

        }

        public event SelectionsEventHandler Selections;
        public event SelectionsEventHandler UnSelections;
        string lastSelected;

        /// <summary>
        /// Raises UnSelections for the last clicked tag name when the grid loses focus. If no tag
        /// has been clicked, the set holds null.
        /// </summary>
        private void MainGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            if (UnSelections != null)
            {
                UnSelections(this, new ListViewEventArgs() { selections = new HashSet<string>() { lastSelected }, kind = EntityKind.Concept });
            }

        }

    }

    /// <summary>
    /// Compares module items by ElemName only, using string equality.
    /// </summary>
    public class ModuleItem : IEquatable<ModuleItem>
    {
        public string ElemName { get; set; }
        public bool Equals(ModuleItem itm)
        {
            if (itm.ElemName == this.ElemName)
                return true;
            return false;
        }
    }
}
