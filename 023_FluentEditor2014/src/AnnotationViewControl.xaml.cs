/*
 * Shows and edits the W3C annotations of whichever entity is selected in the CNL editor. Selection
 * events record the selected entity, and the selected-DL event turns the transferred DL into an
 * English sentence. showAnnotation then asks the owner window for that entity's annotations, and
 * the private showAnnotations overload builds the language list, a per-type dictionary and the
 * observable list of TextBoxEl wrappers. setupView groups that list by Type, sorts it by Value and
 * filters it by language. Edits are committed on Return or lost focus through saveUpdateAnnots,
 * which either adds to annotMan or replaces an annotation there. Initialize must run before any
 * editor event arrives, since it sets fluentWnd and tools and subscribes the handlers.
 */
using Drasatro;
using Lordario.CNL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Net;
using System.Windows.Documents;

namespace FluentEditor2015
{
    public static class AnnotationTags
    {
        /// <summary>
        /// Each entry is a quoted property name followed by a bracketed prefix. The hint providers
        /// and txtAddNewItem_SearchClick strip the quotes to compare with typed text, so typing
        /// label[rdfs] maps back to the quoted entry.
        /// </summary>
        public static string[] AnnotTags = {"\"label\"[rdfs]",
                        "\"comment\"[rdfs]",
                        "\"seeAlso\"[rdfs]",
                        "\"isDefinedBy\"[rdfs]",
                        "\"versionInfo\"[owl]",
                        "\"priorVersion\"[owl]",
                        "\"backwardCompatibleWith\"[owl]",
                        "\"incompatibleWith\"[owl]",
                        "\"prefLabel\"[skos]",
                        "\"altLabel\"[skos]",
                        "\"hiddenLabel\"[skos]",
                        "\"note\"[skos]",
                        "\"changeNote\"[skos]",
                        "\"definition\"[skos]",
                        "\"editorialNote\"[skos]",
                        "\"example\"[skos]",
                        "\"historyNote\"[skos]",
                        "\"scopeNote\"[skos]",
                        "\"creator\"[dcterms]",
                        "\"license\"[dcterms]",
                        "\"modified\"[dcterms]",
                        "\"abstract\"[dcterms]",
                        "\"RightsStatement\"[dcterms]",
                        "\"bibliographicCitation\"[dcterms]",
                        "\"contributor\"[dcterms]",
                        "\"description\"[dcterms]",
                        "\"educationLevel\"[dcterms]",
                        "\"requires\"[dcterms]",
                        "\"rights\"[dcterms]",
                        "\"rightsHolder\"[dcterms]",
                        "\"source\"[dcterms]",
                        "\"spatial\"[dcterms]",
                        "\"subject\"[dcterms]",
                        "\"tableOfContents\"[dcterms]",
                        "\"temporal\"[dcterms]",
                        "\"title\"[dcterms]",
                        "\"type\"[dcterms]",
                        "\"valid\"[dcterms]"};


    }

    /// <summary>
    /// Wraps a W3CAnnotation together with the subject it belongs to. Every property reads from and
    /// writes to the wrapped annotation, so a change made through a binding changes the same object
    /// that other code holds.
    /// </summary>
    public class TextBoxEl : IEquatable<TextBoxEl>
    {
        public W3CAnnotation annot;
        /// <summary>
        /// Passed as the subject to annotMan.UpdateAnnotation when this entry is edited or deleted.
        /// </summary>
        public string annSubj = "";

        public TextBoxEl(string subj, W3CAnnotation ExtAnnot)
        {
            annSubj = subj;
            annot = ExtAnnot;
        }
        
        public string Value
        {
            get { return (string)annot.Value; }
            set { annot.Value = value; }
        }
        public string FormattedValue
        {
            get { return (string)annot.FormattedValue; }
            // The setter writes Value, not FormattedValue.
            set { annot.Value = value; }
        }
        public string Language
        {
            get { return annot.Language as string; }
            set { annot.Language = value; }
        }
        public string Type
        {
            get { return annot.Type as string; }
            set { annot.Type = value; }
        }
        public bool External
        {
            // Yields true only when the wrapped annotation's External flag is true.
            get {return annot.External as bool? == true; }
            set {annot.External = value; }
        }

        /// <summary>
        /// Equality uses Language, Type and Value only; the subject and External are ignored.
        /// ObservableCollection.Contains relies on this, so adding a second empty entry with the
        /// same type and language is skipped.
        /// </summary>
        public bool Equals(TextBoxEl other)
        {
            if (other.Language == Language && other.Type == Type && other.Value == Value)
                return true;
            else return false;
        }
    }

    /// <summary>
    /// Completion source for the add-annotation box: fixed tags plus any types that annotMan
    /// already knows.
    /// </summary>
    public class HintsForLabels : IHintsProvider
    {
        private FluentEditor2Window _fluentWnd;
        public HintsForLabels(FluentEditor2Window fluentWnd)
        {
            _fluentWnd = fluentWnd;
        }
        
        #region IHintsProvider Members
        
        /// <summary>
        /// Union drops exact duplicates before the quotes are removed, and the match is a
        /// case-sensitive prefix test on the unquoted text. For example, text "pref" returns
        /// "prefLabel[skos]" from the fixed entry "\"prefLabel\"[skos]".
        /// </summary>
        object[] IHintsProvider.GetHintsForText(string text)
        {
            List<string> annotLocal = AnnotationTags.AnnotTags.ToList();
            List<string> annotDef = _fluentWnd.annotMan.getPossibleTypes();
            IEnumerable<string> union = annotLocal.Union(annotDef);
            List<string> listToBeReturned = new List<string>();
            
            foreach (var item in union)
            {
                string itemToBeReturned = item;
                if (itemToBeReturned.Contains("\""))
                    itemToBeReturned = itemToBeReturned.Replace("\"", string.Empty);
                if (itemToBeReturned.StartsWith(text))
                    listToBeReturned.Add(itemToBeReturned);
            }

            return listToBeReturned.ToArray();
        }

        #endregion
    }

    public partial class AnnotationViewControl : UserControl, IHintsProvider, IFEControl
    {
        FluentEditor2Window fluentWnd;
        /// <summary>
        /// Items of the language combo box, rebuilt on each display from the annotations' languages
        /// and from userAddedLang.
        /// </summary>
        ObservableCollection<string> lang = new ObservableCollection<string>();
        CNLTools tools;
        private ICollectionView _view;
        /// <summary>
        /// Static, so it is filled once from the Langs enum names and shared by every instance.
        /// </summary>
        static List<string> listLangs;
        /// <summary>
        /// While true, cbLanguage_SelectionChanged does not copy the combo's value into
        /// selectedLang. It stays true until the first showAnnotations finishes, so selection
        /// changes made by code during setup are not kept.
        /// </summary>
        bool loadingFromCode = true;
        /// <summary>
        /// Static list of languages picked in the language dialog; these are re-added to the combo
        /// on every display, even when no annotation uses them.
        /// </summary>
        static List<string> userAddedLang;
        /// <summary>
        /// Annotations of the chosen language or of no language, bucketed by Type; it is rebuilt on
        /// each display and kept in step by syncWithAnnotMan.
        /// </summary>
        Dictionary<string, ObservableCollection<W3CAnnotation>> types = new Dictionary<string, ObservableCollection<W3CAnnotation>>();
        ObservableCollection<TextBoxEl> myAnnotations = new ObservableCollection<TextBoxEl>();
        /// <summary>
        /// Language kept across displays. When it is empty, the first annotation that has a
        /// language sets it.
        /// </summary>
        string selectedLang = "";
        private string sentence;
        /// <summary>
        /// Set when an entity is selected before a sentence containing it has arrived; the next
        /// selected-DL event then calls showAnnotation.
        /// </summary>
        private bool waitForSelectDLEvent;
        private string _selectedEntity;
        string elKind = "";
        /// <summary>
        /// Prevents a second save when Return commits an edit and the resulting focus change then
        /// raises LostFocus.
        /// </summary>
        bool isUpdated;
        /// <summary>
        /// Set when an empty entry is added; the next commit sends the text to annotMan.Add instead
        /// of updating an existing annotation.
        /// </summary>
        bool newlyCreated;

        public AnnotationViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control buttons and the add box stay disabled until an entity with annotations is
        /// shown.
        /// </summary>
        public void Initialize(FluentEditor2Window owner, CNLTools tools)
        {

            fluentWnd = owner;
            this.tools = tools;

            txtAddNewItem.Initialize(new HintsForLabels(fluentWnd));

            fluentWnd.CnlEditorControl.SelectionChanged += CnlEditorControl_SelectionChanged;
            fluentWnd.CnlEditorControl.SelectedDLChanged += CnlEditorControl_SelectedDLChanged;

            HintsForLabels hints = new HintsForLabels(fluentWnd);
            txtAddNewItem.Initialize(hints);
            txtAddNewItem.setDefaultHintText("Add a new annotation type...");
            txtAddNewItem.SearchClick += new EventHandler(txtAddNewItem_SearchClick);

            // The static lists are created only by the first instance to initialize.
            if (listLangs == null)
            {
                listLangs = new List<string>();
                foreach (string langName in Enum.GetNames(typeof(FluentEditor2015.Langs)))
                {
                    listLangs.Add(langName);
                }
            }

            if (userAddedLang == null)
            {
                userAddedLang = new List<string>();
            }

            cbLanguage.ItemsSource = lang;
            cbLanguage.SelectedIndex = 0;
            cbLanguage.IsEnabled = false;
            btnAddLang.IsEnabled = false;
            txtAddNewItem.IsEnabled = false;
        }

        public ObservableCollection<TextBoxEl> Annotations
        {
            get { return myAnnotations; }
            set { myAnnotations = value; }
        }

        /// <summary>
        /// Null when nothing is selected or when the selected item is not a string.
        /// </summary>
        public string SelectedLanguage
        {
            get 
            {
                return cbLanguage.SelectedValue as string; 
            }
            set { cbLanguage.SelectedValue = value; }
        }

        /// <summary>
        /// list1 is null before InitializeComponent has built the XAML, so nothing is set up then.
        /// </summary>
        private void setupView()
        {

            if (this.list1 == null)
                return;

            // The default view of Annotations is created once and reused; its grouping and sorting
            // are added only at that point, so repeated calls do not stack descriptions.
            if (_view == null)
            {
                _view = null;
                _view = System.Windows.Data.CollectionViewSource.GetDefaultView(Annotations); 
                _view.GroupDescriptions.Add(new PropertyGroupDescription("Type")); 
                _view.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
            }

            // language filter
            _view.Filter = o => { 
                // An empty selection shows everything. Otherwise an item passes when its language
                // contains the selected code or is empty, so "en" shows "en", "en-GB" and "", but
                // not "de".
                return 
                SelectedLanguage == null || SelectedLanguage == "" 
                    ? true
                        : ((TextBoxEl)o).Language.Contains(SelectedLanguage) || ((TextBoxEl)o).Language == "";
            };
            // refresh
            _view.Refresh();
            list1.ItemsSource = _view;
        }

        // Notifies of time when DL is transfered via splitter from translation control.
        private void CnlEditorControl_SelectedDLChanged(object sender, Drasatro.CnlEditorControl.SelectedDLEventArgs e)
        {
            // The DL is parsed to an AST and rendered back as an English sentence, which
            // showAnnotation later searches for the entity name. An empty or erroneous DL clears
            // the sentence, while a null AST leaves the previous sentence in place.
            if (!string.IsNullOrEmpty(e.DL) && !e.err)
            {
                var dLAst = tools.GetDLAst(e.DL);
                if (dLAst != null)
                {
                    sentence = tools.GetENDLFromAst(dLAst);
                }
            }
            else
                sentence = null;

            if (waitForSelectDLEvent)
            {
                showAnnotation();
                waitForSelectDLEvent = false;
            }
        }

        /// <summary>
        /// While hidden, selection changes are ignored; IFEControl.ActiveChanged calls setAndShow
        /// again when the control becomes active.
        /// </summary>
        private void CnlEditorControl_SelectionChanged(object sender, EventArgs e)
        {
            if (!this.IsVisible)
                return;

            setAndShow((CnlEditorControl)sender);
        }
        
        /// <summary>
        /// The annotations are reloaded only when the selected entity text differs from the last
        /// one shown.
        /// </summary>
        private void setAndShow(CnlEditorControl cont)
        {
            string txtLineDl = cont.GetSelectedEntity();
            if (txtLineDl != _selectedEntity)
            {
                _selectedEntity = txtLineDl;  // if still same do not refresh annotation window. For this the selection has to be changed.
                showAnnotation();
            }
        }

        void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Entry point for callers that already have the annotation list; it sets the entity and
        /// kind directly instead of looking them up from the sentence. A failure shows the error
        /// through BeginInvoke, so the message box opens after the current handler returns.
        /// </summary>
        public void showAnnotations(string selectedItem, string elKind, List<W3CAnnotation> annot)
        {
            try
            {
                cbLanguage.IsEnabled = true;
                btnAddLang.IsEnabled = true;
                txtAddNewItem.IsEnabled = true;

                this.ClearAllText();

                _selectedEntity = selectedItem;
                this.elKind = elKind;
                myAnnotations.Clear();

                this.showAnnotations(annot); // shows the annotations in the control

            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("An error occurred while downloading the annotations.", "Annotation error", MessageBoxButton.OK, MessageBoxImage.Exclamation)));
            }
        }

        // Gets annotations from the FE2Window and sets it's value to text boxes.
        private void showAnnotations(List<W3CAnnotation> annot)
        {
            // Blocks cbLanguage_SelectionChanged from overwriting selectedLang while the combo is
            // repopulated below.
            loadingFromCode = true;
            myAnnotations.Clear();
            this.lang.Clear();
            types = new Dictionary<string, ObservableCollection<W3CAnnotation>>();

            string lang;
            foreach (W3CAnnotation w3c in annot)
            {
                lang = w3c.Language;
                var magicIndex = -1;
                if (!string.IsNullOrEmpty(lang))
                {
                    // Only the primary subtag is kept, so "en-US" becomes "en". IndexOf must be
                    // greater than 0, so a language that starts with "-" is kept whole.
                    magicIndex = lang.IndexOf("-");
                }

                if (!string.IsNullOrEmpty(lang) && magicIndex > 0)
                {
                    lang = lang.Substring(0, magicIndex);
                }
                if (string.IsNullOrEmpty(selectedLang) && !string.IsNullOrEmpty(lang))
                {
                    selectedLang = lang;
                    if (!this.lang.Contains(lang))
                        this.lang.Add(selectedLang);
                }
                else if (!string.IsNullOrEmpty(lang) && !this.lang.Contains(lang))
                    this.lang.Add(lang);
                // Only annotations with no language or with the chosen language go into types.
                // Every annotation still goes into myAnnotations below, and the view filter hides
                // the others.
                if (string.IsNullOrEmpty(lang) || lang == selectedLang)
                {
                    if (!types.ContainsKey(w3c.Type))
                        types.Add(w3c.Type, new ObservableCollection<W3CAnnotation>());
                    types[w3c.Type].Add(w3c);
                }
            }

            // Adding user selected language from file.
            if (!this.lang.Contains(selectedLang))
                this.lang.Add(selectedLang);

            foreach (string line in userAddedLang)
            {
                if (!this.lang.Contains(line))
                    this.lang.Add(line);
            }

            TextBoxEl annotEl;
            // When selectedLang is missing from the list, IndexOf gives -1 and nothing is
            // selected; the next check falls back to the first entry.
            int langIdx = this.lang.IndexOf(selectedLang);
            cbLanguage.SelectedIndex = langIdx;
            
            if (SelectedLanguage == null || SelectedLanguage == "")
            {
                cbLanguage.SelectedIndex = 0;
            }

            // puts annotations to view
            foreach (W3CAnnotation w3c in annot)
            {
                annotEl = new TextBoxEl(_selectedEntity, w3c);
                myAnnotations.Add(annotEl);
            }

            // setupView is called directly only when the language was not found;
            // cbLanguage_SelectionChanged also calls it whenever the combo's selection changes.
            if (langIdx == -1)
                setupView();

            // displays header - selected page
            this.txtName.Inlines.Clear();
            // The header shows the entity name, followed by its kind in italics when a kind is
            // known.
            this.txtName.Inlines.Add(new Run(_selectedEntity));
            if (!String.IsNullOrEmpty(elKind))
                this.txtName.Inlines.Add(new Italic(new Run(" (" + elKind + ")")));
            loadingFromCode = false;
        }

        //Displays annotation on current page.
        public void showAnnotation()
        {
            cbLanguage.IsEnabled = true;
            btnAddLang.IsEnabled = true;
            txtAddNewItem.IsEnabled = true;

            // The test is a plain substring test, so an entity name that appears inside a longer
            // word also matches.
            if (_selectedEntity != null && this.sentence != null && this.sentence.Contains(_selectedEntity))
            {
                try
                {
                    string replacedForAnnot = "";
                    var annot = this.fluentWnd.getAnnotationProperty(this.sentence, _selectedEntity, out elKind, out replacedForAnnot);
                    // The entity name is replaced by the form that getAnnotationProperty returns.
                    // Later comparisons in setAndShow and the subject of new entries use this
                    // form.
                    _selectedEntity = replacedForAnnot;
                    this.showAnnotations(annot); // shows the annotations in the control
                }
                catch (Exception)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("An error occurred while downloading the annotations.", "Annotation error", MessageBoxButton.OK, MessageBoxImage.Exclamation)));
                }
            }
            else
            {
                // The list is emptied and the controls disabled until the matching DL event
                // triggers another call.
                if (_selectedEntity != null && (this.sentence == null || !this.sentence.Contains(_selectedEntity)))
                {
                    waitForSelectDLEvent = true;
                    this.ClearAllText();
                    this.myAnnotations.Clear();
                    cbLanguage.IsEnabled = false;
                    btnAddLang.IsEnabled = false;
                    txtAddNewItem.IsEnabled = false;
                }
                else
                {
                    this.ClearAllText();
                    this.myAnnotations.Clear();
                    cbLanguage.IsEnabled = false;
                    btnAddLang.IsEnabled = false;
                    txtAddNewItem.IsEnabled = false;
                }
            }
            return;
        }
        
        void ClearAllText()
        {
            this.txtName.Inlines.Clear();
            this.txtName.Inlines.Add(new Italic(new Run("<none>")));
        }

        /// <summary>
        /// Unlike HintsForLabels, this provider keeps the quotes and tests the raw strings. Text
        /// therefore has to start with a quote to match a fixed tag.
        /// </summary>
        object[] IHintsProvider.GetHintsForText(string text)
        {
            List<string> annotDef = this.fluentWnd.annotMan.getPossibleTypes();
            List<string> annotLocal = AnnotationTags.AnnotTags.ToList();
            IEnumerable<string> union = annotDef.Union(annotLocal);

            List<string> toBeReturned = new List<string>();
            foreach (var item in union)
            {
                if (item.StartsWith(text))
                    toBeReturned.Add(item);
            }

            return toBeReturned.ToArray();
        }

        /// <summary>
        /// selectedLang is taken from the combo only when the user changed it, but the view is
        /// refiltered every time.
        /// </summary>
        private void cbLanguage_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!loadingFromCode)
            {
                selectedLang = (string)cbLanguage.SelectedValue;
            }
            setupView();
        }

        /// <summary>
        /// Returns true only when the value changed, the annotation is not external and annotMan
        /// accepted the change. A null newText, as passed by ButtonDel_Click, leaves newW3Cel null,
        /// which removes the annotation. Any other text is stored HTML-encoded, so "a&lt;b" is
        /// saved as "a&amp;lt;b".
        /// </summary>
        private bool updateAnnotationValue(TextBoxEl txtBoxEl, string newText = null)
        {
            if (txtBoxEl.Value != newText)
            {
                if (!txtBoxEl.annot.External)
                {
                    W3CAnnotation newW3Cel = null;
                    if (!String.IsNullOrEmpty(newText))
                    {
                        newW3Cel = new W3CAnnotation()
                        {
                            Type = txtBoxEl.annot.Type,
                            Language = txtBoxEl.annot.Language,
                            Value = WebUtility.HtmlEncode(newText),
                        };
                    }

                    // Appending a space happens only when the editor is not already modified; it
                    // marks the document as changed so the annotation edit is not lost on save.
                    if (this.fluentWnd.annotMan.UpdateAnnotation(txtBoxEl.annSubj, txtBoxEl.annot, newW3Cel))
                    {
                        // bump version fo content
                        if (!fluentWnd.CnlEditorControl.IsModified)
                            fluentWnd.CnlEditorControl.Text += " ";
                        syncWithAnnotMan(txtBoxEl.annot, newW3Cel);
                        return true;
                    }
                }
            }
            return false;
        }
        
        // because annotWindow and annotMan have same references for W3CAnnotation
        private void syncWithAnnotMan(W3CAnnotation oldW3CEl, W3CAnnotation newW3CEl)
        {
            if (this.types.ContainsKey(oldW3CEl.Type))
            {
                this.types[oldW3CEl.Type].Remove(oldW3CEl);
                if (newW3CEl != null)
                    this.types[oldW3CEl.Type].Add(newW3CEl);
                else if (this.types[oldW3CEl.Type].Count == 0)
                    this.types.Remove(oldW3CEl.Type);
            }
        }

        /// <summary>
        /// The button's Tag carries the annotation type to add. The lookup refreshes elKind through
        /// the out parameter, and saveUpdateAnnots later passes elKind to annotMan.Add.
        /// </summary>
        private void ButtonAdd2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string toBeAdded = (sender as Button).Tag as string;

                if (_selectedEntity != null)
                {
                    string replacedForAnnot = "";
                    var annot = this.fluentWnd.getAnnotationProperty(sentence, _selectedEntity, out elKind, out replacedForAnnot);              
                    var annotEl = new W3CAnnotation()
                        {
                            Type = toBeAdded,
                            Value = "",
                            Language = SelectedLanguage,
                        };

                    // The new entry has an empty value in the selected language. It exists only in
                    // the list until text is committed, when newlyCreated sends it to
                    // annotMan.Add.
                    TextBoxEl txtBoxEl = new TextBoxEl(_selectedEntity, annotEl);
                    newlyCreated = true;

                    if (!txtBoxEl.External)
                    {
                        if (!myAnnotations.Contains(txtBoxEl))
                            myAnnotations.Add(txtBoxEl);
                    }
                    else
                    {
                        MessageBox.Show("Cannot add annotations for this element because it is defined in an external reference.", "External reference", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("An error occurred while downloading the annotations.", "Annotation error", MessageBoxButton.OK, MessageBoxImage.Exclamation)));
            }
        }

        /// <summary>
        /// The typed type is resolved in three steps: first against the fixed tags, mapped to their
        /// quoted form; then against types already on this entity; then against types annotMan
        /// knows. A name matching none of these is used as typed.
        /// </summary>
        void txtAddNewItem_SearchClick(object sender, EventArgs e)
        {
            string newAnnotType = txtAddNewItem.Text;

            if (newAnnotType.Equals(""))
                return;
            
            // check local annotation
            var localType = AnnotationTags.AnnotTags.ToList();
            foreach (var item in localType)
            {
                var itemToBeCompared = item.Replace("\"", string.Empty);
                if (itemToBeCompared == newAnnotType)
                {
                    newAnnotType = item;
                    break;
                }
            }
            
            txtAddNewItem.Text = "";

            bool newAnnotFlagFromFile = false;
            //first check if type not on element in file
            foreach (TextBoxEl textEl in myAnnotations)
            {
                // Reusing the spelling of an existing entry keeps the new annotation in the same
                // Type group as the entries already on the element.
                if (textEl.Type.Replace("\"", "") == newAnnotType.Replace("\"", ""))
                {
                    newAnnotType = textEl.Type;
                    newAnnotFlagFromFile = true;
                    break;
                }
            }

            // check if type on element in annotMan, because this elements have new types
            if (!newAnnotFlagFromFile)
            {
                var types = fluentWnd.annotMan.getPossibleTypes();
                foreach (string type in types)
                {
                    if (type.Replace("\"", "") == newAnnotType.Replace("\"", ""))
                    {
                        newAnnotType = type;
                        break;
                    }
                }
            }
            
            W3CAnnotation newW3C = new W3CAnnotation()
            {
                Type = newAnnotType,
                Value = "",
                Language = SelectedLanguage,
            };

            TextBoxEl txtBoxEl = new TextBoxEl(_selectedEntity, newW3C);

            if (!myAnnotations.Contains(txtBoxEl))
                myAnnotations.Add(txtBoxEl);
            newlyCreated = true;

        }

        /// <summary>
        /// Finds the first list entry whose value, language, type and external flag match the
        /// clicked one, and removes it from the list. Calling updateAnnotationValue without text
        /// then deletes only that annotation from annotMan.
        /// </summary>
        private void ButtonDel_Click(object sender, RoutedEventArgs e)
        {
            TextBoxEl toBeRemoved = (sender as Button).Tag as TextBoxEl;

            if (!toBeRemoved.External)
            {
                TextBoxEl removalTarget = myAnnotations.Where(x => ((object)x.annot.Value).Equals(toBeRemoved.Value) && x.annot.Language.Equals(toBeRemoved.Language) &&
                    x.annot.Type.Equals(toBeRemoved.Type) && x.annot.External.Equals(toBeRemoved.External)).First();

                myAnnotations.Remove(removalTarget);
                // We are saving all element properties, so we don't have to delete whole theme. Only one annotation from list removed.
                updateAnnotationValue(removalTarget);
            }
            else
            {
                MessageBox.Show("The element cannot be removed because it is defined in an external reference.", "External annotation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = (TextBox)sender;

            // Clears the placeholder text and switches the text to black before editing starts.
            if (txtBox.Text == "Add your annotation here...")
            {
                txtBox.Text = "";
                txtBox.Foreground = Brushes.Black;
            }

            TextBoxEl txtBoxEl = null;

            if (txtBox.DataContext is TextBoxEl)
            {
                txtBoxEl = (TextBoxEl)txtBox.DataContext;
                // Only non-external annotations become editable. Resetting isUpdated allows the
                // next Return or lost focus to save once.
                if (!txtBoxEl.annot.External)
                {
                    txtBox.IsReadOnly = false;
                    txtBox.Background = new SolidColorBrush(Colors.White);
                    isUpdated = false;
                }
                else
                {
                    txtBox.IsReadOnly = true;
                    MessageBox.Show("The element cannot be modified because it is defined in an external reference.", "External annotation", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Saves at most once per edit session, then returns the box to read-only.
        /// </summary>
        void TextBox_LostFocus(object sender, RoutedEventArgs rEventArgs)
        {
            TextBox txtBox = (TextBox)sender;

            TextBoxEl txtBoxEl = null;
            if (txtBox.DataContext is TextBoxEl)
            {
                txtBoxEl = (TextBoxEl)txtBox.DataContext;
                if (!isUpdated)
                {
                    saveUpdateAnnots(txtBox, txtBoxEl);
                    isUpdated = true;
                    newlyCreated = false;
                }
                txtBox.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Return commits the edit and moves focus to the first element. The LostFocus that follows
        /// finds isUpdated already true and does not save again. The key is marked handled only
        /// when a save happened.
        /// </summary>
        void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox txtBox = (TextBox)sender;

                TextBoxEl txtBoxEl = null;
                if (txtBox.DataContext is TextBoxEl)
                {
                    txtBoxEl = (TextBoxEl)txtBox.DataContext;
                    if (!isUpdated)
                    {
                        saveUpdateAnnots(txtBox, txtBoxEl);
                        isUpdated = true;
                        newlyCreated = false;
                        e.Handled = true;
                        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    }
                    txtBox.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// For a newly created entry, the text is added to annotMan HTML-encoded under the current
        /// entity and elKind. Otherwise the existing annotation is replaced. In both paths, empty
        /// or whitespace-only text is ignored, so clearing a box does not delete the annotation;
        /// deletion goes through ButtonDel_Click.
        /// </summary>
        private void saveUpdateAnnots(TextBox txtBox, TextBoxEl txtBoxEl)
        {
            if (newlyCreated)  // add
            {
                if (!string.IsNullOrEmpty(txtBox.Text) && !string.IsNullOrWhiteSpace(txtBox.Text))
                {

                    // Add new Annotation
                    this.fluentWnd.annotMan.Add(_selectedEntity, elKind, new List<W3CAnnotation> {
                        new W3CAnnotation
                        {
                            Language = txtBoxEl.Language,
                            Type = txtBoxEl.Type,
                            Value = WebUtility.HtmlEncode(txtBox.Text),
                            External = txtBoxEl.External,
                        }
                    });
                    if (!fluentWnd.CnlEditorControl.IsModified)
                            fluentWnd.CnlEditorControl.Text += " ";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(txtBox.Text) && !string.IsNullOrWhiteSpace(txtBox.Text))
                {
                    updateAnnotationValue(txtBoxEl, txtBox.Text);
                }
            }
        }

        /// <summary>
        /// The chosen language is kept in the static list and becomes selectedLang. showAnnotation
        /// then reloads, which only succeeds if the current sentence still contains the entity.
        /// </summary>
        private void btnAddLang_Click(object sender, RoutedEventArgs e)
        {
            AnnotationWindow.SelectLanguageWindow langWindow = new AnnotationWindow.SelectLanguageWindow(this.fluentWnd);
            var result = langWindow.ShowDialog();
            if (result.HasValue && result.Value)
            {
                string newLang = langWindow.Lang;
                if (!userAddedLang.Contains(newLang))
                {
                    userAddedLang.Add(newLang);
                }
                selectedLang = newLang;
                showAnnotation();
            }
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clears any partly typed annotation type.
            this.txtAddNewItem.Text = "";
        }

        private void txtAddNewItem_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtAddNewItem.HintNow();
        }

        #region IFEControl Members

        /// <summary>
        /// Catches up on selection changes that were ignored while the control was hidden; nothing
        /// is reloaded if the entity is unchanged.
        /// </summary>
        void IFEControl.ActiveChanged(object sender, EventArgs e)
        {
            setAndShow(fluentWnd.CnlEditorControl);
        }

        #endregion
    }

}
