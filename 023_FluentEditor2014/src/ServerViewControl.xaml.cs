/*
 * Lets the user look up names through an auto-completing text box and add them to the current
 * module's signature, which is shown as tags in ctrlTags. GetHintsForText queries the autocomplete
 * service and stores the returned name-to-kind map in nameKind. hintedTexBox_SearchClick later
 * reads that map to pick the entity kind before calling addToModule. addToModule downloads the
 * module for the name through the owner window's module manager and, on success, updates the tags,
 * highlighting, signature and taxonomy browser. Initialize must be called with the owner window
 * before any member that reads fluentWnd. Clicking a tag raises Selections with the name stripped
 * of its article, and losing focus raises UnSelections for the last clicked name.
 */
using Drasatro;
using FluentEditor2014.LordarioInterop;
using Lordario;
using Lordario.ARS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Lordario.Client;
using Lordario.CNL;
using Lordario.CNL.EN;
using FluentEditor2014.Properties;

namespace FluentEditor2014
{
	/// <summary>
	/// Interaction logic for ServerViewControl.xaml
	/// </summary>
	public partial class ServerViewControl : UserControl, IHintsProvider
	{
        #region private members
        /// <summary>
        /// Backing delegates for Selections and UnSelections, invoked directly by this control when
        /// a tag is clicked or the grid loses focus.
        /// </summary>
        private SelectionsEventHandler selectionsHandler;
        private SelectionsEventHandler unselectionsHandler;
		private string _dbName = null;
		private FluentEditor2Window fluentWnd;
		private string _selectedEntity;
		/// <summary>
		/// Form filters passed to every autocomplete call, built in the constructor as a
		/// lower-cased entity kind name, a colon and a word form.
		/// </summary>
		private List<string> kindForm;
		/// <summary>
		/// Filled by the out parameter of the latest autocomplete call; maps suggested names to
		/// kind names that hintedTexBox_SearchClick parses.
		/// </summary>
		private Dictionary<string, string> nameKind;
		/// <summary>
		/// Name from the last tag click, reused when the grid loses focus.
		/// </summary>
		private string lastSelected;
		private static string initialString = "Who-Or-What is ";

        private string lordarioEndpoint
        {
            get
            {
                return fluentWnd.currentModuleManager.connData.lordarioEndpoint; 
            }
        }

		/// <summary>
		/// Each read also registers the current connection's client with CNLClientUtils, so callers
		/// that read it first make the shared utilities use that client; it returns null while any
		/// link in the chain is missing.
		/// </summary>
		private ILordarioClient LordarioCl
		{
			get
			{
                if (fluentWnd.currentModuleManager != null && fluentWnd.currentModuleManager.connData != null && fluentWnd.currentModuleManager.connData.Lordario != null)
                {
                    CNLClientUtils.Instance.setLordarioClient(fluentWnd.currentModuleManager.connData.Lordario);
                    return fluentWnd.currentModuleManager.connData.Lordario;
                }

				return null;
			}
		}

		private string DbName
		{
			get
			{
                // Refreshed from the connection data on every read, so a change of database is
                // picked up.
                if (_dbName == null || _dbName != fluentWnd.currentModuleManager.connData.dbName)
					_dbName = fluentWnd.currentModuleManager.connData.dbName;

				return _dbName;
			}

		}
        #endregion
		public event SelectionsEventHandler Selections
        {
            add { selectionsHandler = (SelectionsEventHandler)System.Delegate.Combine(selectionsHandler,value); }
            remove { selectionsHandler = (SelectionsEventHandler)System.Delegate.Remove(selectionsHandler,value); }
        }

        public event SelectionsEventHandler UnSelections
        {
            add { unselectionsHandler = (SelectionsEventHandler)System.Delegate.Combine(unselectionsHandler, value); }
            remove { unselectionsHandler = (SelectionsEventHandler)System.Delegate.Remove(unselectionsHandler, value); }
        }

		public ServerViewControl()
		{
			InitializeComponent();
			ctrlTags.OnTagClicked += ctrlTags_OnTagClicked;
			ctrlTags.OnTagRemoved += ctrlTags_OnTagRemoved;
			// With removal marks off, tags created here carry no mark, so OnTagRemoved is not
			// raised from the UI for them.
			ctrlTags.AllowUIRemovingTags = false;
			kindForm = new List<string> {EntityKind.RELATION.ToString ().ToLower () + ":" + endict.WordKind.NounSg,
										  EntityKind.RELATION.ToString ().ToLower () + ":" + endict.WordKind.AdjSg,
										  EntityKind.RELATION.ToString ().ToLower () + ":" + endict.WordKind.WhoGen,
										  EntityKind.USER_DATA_RELATION.ToString ().ToLower () + ":" + endict.WordKind.NounSg,
										  EntityKind.USER_DATA_RELATION.ToString ().ToLower () + ":" + endict.WordKind.AdjSg,
										  EntityKind.USER_DATA_RELATION.ToString ().ToLower () + ":" + endict.WordKind.WhoGen,
										  EntityKind.CONCEPT.ToString ().ToLower () + ":" + endict.WordKind.AdjAdv,
										  EntityKind.INDIVIDUAL.ToString ().ToLower () + ":" + endict.WordKind.AdjAdv
									     };
		}

		public void Initialize(FluentEditor2Window owner)
		{
			fluentWnd = owner;
			hintedTexBox.Initialize(this);
			hintedTexBox.SearchClick += new EventHandler(hintedTexBox_SearchClick);
			hintedTexBox.OnEsc += new EventHandler(hintedTexBox_OnEsc);
		}
		private void ClearAllText() { }

        object[] IHintsProvider.GetHintsForText(string text)
        {
			if (LordarioCl == null)
				return (new string[] { });
			// Non-breaking spaces become normal spaces so the word scan below treats them as
			// separators.
			text = text.Replace('\u00A0', ' ');
			List<string> lstRet = new List<string>();
			if (fluentWnd.currentModuleManager.connData.IsConnected)
			{
				// Asks for up to 10 completions of the text, limited to kindForm, and replaces
				// nameKind with the kinds of the suggestions.
				List<string> lstAutoComplete = CNLClientUtils.Instance.GetAutoComplete(DbName, text, 10, kindForm, out nameKind);
				if (lstAutoComplete != null && lstAutoComplete.Contains("<natural number>"))
					lstAutoComplete.Remove("<natural number>");
				if (lstAutoComplete != null && lstAutoComplete.Count > 0)
				{
					// Walks back over the trailing word of letters, digits and hyphens so that
					// each suggestion replaces it. For example, "every big-ca" stops at the space
					// at index 5, keeps "every " and yields "every " plus each suggestion. Text
					// with no separator keeps an empty prefix.
					int i = text.Length - 1;
                    while (i >= 0 && (char.IsLetterOrDigit(text[i]) || '-'.Equals(text[i])))
                        --i;
					if (i < text.Length)
						text = text.Substring(0, i + 1);
					foreach (string s in lstAutoComplete)
						lstRet.Add(text + s);
				}

			}
			return lstRet.ToArray();
		}

		public void addToModule(string selectedItem, EntityKind kind)
		{
            try
            {
                // The tag check uses the text as typed, before any article is added, so a
                // lower-case concept already held as "a ..." is left to the signature check below.
                if (!String.IsNullOrEmpty(selectedItem) && !ctrlTags.HasTag(selectedItem) &&
                    !fluentWnd.tools.IsKeyword(selectedItem))
                {
                    // Lower-case concepts get an indefinite article, so "cat" becomes "a cat";
                    // names already starting with "a " or "an " are left as they are.
                    if (kind == EntityKind.CONCEPT && char.IsLower(selectedItem, 0) && !selectedItem.StartsWith("a ") &&
                        !selectedItem.StartsWith("an "))
                    {
                        selectedItem = "a " + selectedItem; 
                    }
                    if (fluentWnd.currentModuleManager.IsWordInSignature(selectedItem, kind))
                        return;
                    fluentWnd.SetLordarioStatus(LordarioStatus.Processing, "Downloading module for " + selectedItem);
                    List<string> lastModuleSignature;
                    object[] result;
                    
                    // On success, result holds four entries in a fixed order: the module signature
                    // list, the changes grouped by ChangeType, the annotation manager and the
                    // reference manager. The casts below depend on that order.
                    if (fluentWnd.currentModuleManager.downloadModuleWaitBox(fluentWnd,selectedItem, out result,false))
                    {
                        lastModuleSignature = (List<string>)result[0];
                        Dictionary<ChangeType, List<string>> modules = (Dictionary<ChangeType, List<string>>)result[1];
                        AnnotationManager annotationManager = (AnnotationManager)result[2];
                        CnlReferenceManager refManager = (CnlReferenceManager)result[3];
                        // Tags, highlighting, signature and taxonomy marking are updated only
                        // after the download returns true; when it returns false they are left
                        // untouched.
                        ctrlTags.AddTag(selectedItem);
                        fluentWnd.currentModuleManager.addFlexiToHighlighting(selectedItem, kind);
                        fluentWnd.currentModuleManager.addToSignature(selectedItem, kind);
                        fluentWnd.CnlEditorControl.HighlightAll();
                        fluentWnd.curTaxonomyBrowser.SetInModule(selectedItem, kind);
                        // Sync state is stored only when the download brought additions, locally
                        // or remotely. Otherwise the user is told nothing new was added, though
                        // the name stays in the signature.
                        if (modules.ContainsKey(ChangeType.AddedLocally) ||
                            modules.ContainsKey(ChangeType.AddedRemotely))
                        {
                            fluentWnd.currentModuleManager.setCurrentSyncState(lastModuleSignature, annotationManager,
                                refManager, modules);
                        }
                        else
                        {
                            MessageBox.Show(fluentWnd,
                                "Adding " + selectedItem +
                                " to the signature did not add new knowledge to your current module",
                                "Nothing to add", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }

                }
                else
                    if (!String.IsNullOrEmpty(selectedItem) && ctrlTags.HasTag(selectedItem))
                {
                    MessageBox.Show(fluentWnd, "The element " + selectedItem + " is already in the current module signature.",
                                    "Already in the module", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                        if (!String.IsNullOrEmpty(selectedItem) && fluentWnd.tools.IsKeyword(selectedItem))
                {
                    MessageBox.Show(fluentWnd, "The element " + selectedItem + " is a CNL keyword and cannot be added to the module.",
                                    "Cannot add a CNL keyword", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }catch (TimeoutException timeEx)
            {
                // Timeouts get their own message; the message boxes are queued on the dispatcher
                // instead of shown inline.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("the connection to Lordario timeout.");
                }));
            }catch (Exception ex)
            {
                // Other failures are first reported to the connection data before the message is
                // queued.
                fluentWnd.currentModuleManager.connData.NotifyConnectionException(ex);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show("An exception occured while downloading the new module: " + ex.Message + ".");
                }));
            }
		}

		private void hintedTexBox_SearchClick(object sender, EventArgs e)
		{
			HintedTextBox htb = (HintedTextBox) sender;
			string selectedItem = htb.Text;
			// Whitespace-only input is ignored and does not clear the box.
			if (string.IsNullOrWhiteSpace(selectedItem) || string.IsNullOrWhiteSpace(selectedItem.Trim()))
				return;
			htb.Text = "";
			// Kind defaults to CONCEPT. If nameKind holds the name but its kind does not parse,
			// CONCEPT is forced. Otherwise a name starting in upper case becomes INDIVIDUAL, which
			// also replaces a kind that did parse. For example, "Mary" becomes INDIVIDUAL, while
			// "cat" stays CONCEPT or takes its parsed kind.
			EntityKind kind = EntityKind.CONCEPT;
			if (nameKind != null && nameKind.ContainsKey(selectedItem) && !Enum.TryParse(nameKind[selectedItem], true, out kind))
				kind = EntityKind.CONCEPT;
			else if (char.IsUpper(selectedItem[0]))
				kind = EntityKind.INDIVIDUAL;

			addToModule(selectedItem, kind);
		}


		public void refreshSignature()
		{
			// Rebuilds the tags from the module manager's signature, replacing whatever was shown.
			ctrlTags.ClearAll();
			foreach (string s in fluentWnd.currentModuleManager.Signature)
			{
				ctrlTags.AddTag(s);
			}
		}

		private void hintedTexBox_OnEsc(object sender, EventArgs e)
		{
			hintedTexBox.Text = "";
		}

		private void ctrlTags_OnTagRemoved(object sender, string e)
		{
			fluentWnd.currentModuleManager.removeFromSignature(e);
		}

        private void ctrlTags_OnTagClicked(object sender, string e)
        {
            // Strips a leading article, so "a cat" becomes "cat" and "an owl" becomes "owl", and
            // listeners get the bare name; the kind sent is always CONCEPT.
            string name = e.StartsWith("a ") ? e.Substring(2) : e.StartsWith("an ") ? e.Substring(3) : e;
            if (selectionsHandler != null)
                selectionsHandler(this, new ListViewEventArgs() { selections = new HashSet<string>() { name }, kind = EntityKind.CONCEPT });
			lastSelected = name;
        }

        private void MainGrid_LostFocus(object sender, RoutedEventArgs e)
        {
			// Sends lastSelected, which stays null until a tag has been clicked.
			if (unselectionsHandler != null)
				unselectionsHandler(this, new ListViewEventArgs() { selections = new HashSet<string>() { lastSelected }, kind = EntityKind.CONCEPT });
        }
	}

	/// <summary>
	/// Items compare equal when their ElemName strings are equal; no other member takes part.
	/// </summary>
	public class ModuleItem : IEquatable<ModuleItem>
	{

		public string ElemName { get; set; }

		public bool Equals(ModuleItem itm)
		{
			if (itm.ElemName == ElemName)
				return true;
			else
				return false;
		}
	}
}
