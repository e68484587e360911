/*
 * Maintains a concept tree for display, rooted at a single "thing" node, and keeps it in step with
 * a service reached through connData and commands built by tools. CreateTaxonomy or Reset must run
 * first, because the loading and merging methods read Children[0]. AppendConceptChildren and
 * SetInModule query the service on background tasks and attach the resulting nodes under that
 * root. Every node built by CreateTaxNode is also indexed by name in listOfNode, so module
 * membership flags can be switched on or off for all copies of a name. locker guards the
 * single-load flag and the index lookups in SetInModule and ClearModule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CNL.NET;
using Lordario.CNL;
using Lordario.CNL.EN;
using System.ComponentModel;
using Lordario.ARS;
using Lordario.Collections;
using System.Threading.Tasks;
using Lordario.PhraseAnalysis;
using Lordario.Reasoner;
using Lordario.CNL.Finders;
using Lordario.CNL.Finders.Entities;
using Lordario.OWLReasoner;
using Lordario.OWLServices;
using Lordario.CNL.Xml;
using Lordario.CNL.EN.Plugins;
using Lordario.CNL.AxiomatizationProviders;
using Lordario.CNL.EN.Finders.Phrase;
using Lordario.CNL.Finders.Axioms;
using Lordario.CNL.EN.Finders;
using Lordario.Axiomatization;
using Lordario.CNL.Requests;
using Lordario.CNL.EN.Plugins.TaxonomyViewNames;
using Lordario.CNL.Plugins.MoreProperties;
using Lordario.CNL.Finders.Phrase;
using Lordario.CNL.Plugins;
using Lordario.PhraseAnalysis.Dictionary;
using Lordario.CNL.Plugins.QueryLoader;
using Lordario.CNL.SWRL;
using System.Xml.Serialization;
using Microsoft.Win32;
using Lordario.Axiomatization.Import;
using FluentEditor2014.DockableElements;
using Lordario.CNL.CommandProcessor;
using CNL.NET.JSONNotifications;
using FluentEditor2014.Commands;
using Lordario.CNL.ANTLR.Parser;
using Lordario.CNL.ANTLR.Parser.Proxies;
using FluentEditor2014.LordarioInterop;

namespace FluentEditor2014
{
    /// <summary>
    /// Keeps a concept tree rooted at "thing". Every node it creates is registered by name in
    /// listOfNode, and the names of the loaded module are kept in lordarioSignature.
    /// </summary>
    class TaxonomyBrowser : INotifyPropertyChanged, IInvokableProvider
    {
        /// <summary>
        /// Module names mapped to their entity kind. Each name holds one kind, and a later
        /// SetInModule call with another kind replaces it. Merge reads it to flag new children, and
        /// ClearModule empties it.
        /// </summary>
        Dictionary<string, EntityKind> lordarioSignature = new Dictionary<string, EntityKind>();

        /// <summary>
        /// After Initialize this holds exactly the "thing" node, which the rest of the class
        /// addresses as Children[0].
        /// </summary>
        ObservableCollection<TaxonomyNode> children = new ObservableCollection<TaxonomyNode>();

        /// <summary>
        /// Name to every node CreateTaxNode made for it, since one concept can appear under several
        /// parents. Initialize rebuilds it empty, and the root "thing" node is never registered
        /// here.
        /// </summary>
        Dictionary<string, List<TaxonomyNode>> listOfNode = new Dictionary<string, List<TaxonomyNode>>();

        private CNLTools tools;
        private LordarioInteropConnectionData connData;


        private IInvokable invokable;
        public IInvokable GetInvokable()
        {
            return invokable;
        }

        private bool faulted = false;

        /// <summary>
        /// True while an AppendConceptChildren task is pending. It is read and written only under
        /// locker.
        /// </summary>
        private bool isTaskStarted = false;

        /// <summary>
        /// The tree stays empty until CreateTaxonomy or Reset is called.
        /// </summary>
        public TaxonomyBrowser(CNLTools tools, LordarioInteropConnectionData connData, IInvokable invokable)
        {
            this.tools = tools;
            this.connData = connData;
            this.invokable = invokable;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public ObservableCollection<TaxonomyNode> Children
        {
            get
            {
                return children;
            }
            // Raising PropertyChanged here lets a bound view pick up the collection that
            // updateAnnotationPropertyForNodes assigns.
            set
            {
                children = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Children"));
                }
            }
        }

        private object locker = new object();

        /// <summary>
        /// Używa komend SubclassesQuery
        /// </summary>
        /// <param name="parentNode"></param>
        public void AppendConceptChildren(TaxonomyNode parentNode)
        {
            lock (locker)
            {
                // While isTaskStarted is set, later calls return without starting a task.
                if (isTaskStarted)
                {
                    return;
                }
                isTaskStarted = true;
            }

            // The continuation runs whether the body completes or throws, so a failed load still
            // clears the flag and later calls can start again.
            Task asyncTask = new Task(() =>
            {
                NameRequest nameReq = new NameRequest(NameProperty.CANONICAL_ENGLISH, NameFlags.DISJUNCTIONS);
                // Spins until another thread assigns connData.connection; there is no timeout.
                while (connData.connection == null)
                {
                }
                // The first name of the first result is used. An empty result throws here, which
                // ends the task.
                string parentPhrase = (string)connData.connection.GetEntityNames(parentNode.Kind, (long)parentNode.EntityId, nameReq)[0].names[0];

                SubclassesQuery subcq = new SubclassesQuery(parentPhrase, true);
                String result = tools.CreateCommand(subcq).Execute().ToString();
                while (faulted) ;
                ClassExpressionFinder cef = new ClassExpressionFinder(result, 0, result.Length, false);

                // SingleOrDefault expects at most one parsed tree; more than one throws inside the
                // task.
                TaxonomyNode mergedTaxNode = cef.Run().SingleOrDefault();

                Merge(Children[0], mergedTaxNode, new List<string> { parentPhrase });
                parentNode.IsExpanded = true;
            });
            asyncTask.ContinueWith(t => { lock (locker) { isTaskStarted = false; } });
            asyncTask.Start();
        }

        /// <summary>
        /// Locates the live node matching taxEl by ID and attaches fresh nodes named in children
        /// beneath it. It collects taxEl and its ancestors whose ID differs from root's, then walks
        /// down from root, matching each one by ID among the current children. For a chain
        /// thing→A→B→C, goToRoot is [C, B, A] and the walk visits A, B, then C. A step with no
        /// matching child returns false and leaves the tree unchanged.
        /// </summary>
        private bool Merge(TaxonomyNode root, TaxonomyNode taxEl, List<string> children)
        {
            if (children == null)
            {
                return false;
            }
            TaxonomyNode mergedNode = root;

            bool shouldMergeOnLast = true;

            if (root.ID != taxEl.ID)
            {
                mergedNode = taxEl;
                List<TaxonomyNode> goToRoot = new List<TaxonomyNode>();
                while (mergedNode != null)
                {
                    if (mergedNode.ID != root.ID)
                    {
                        goToRoot.Add(mergedNode);
                    }
                    mergedNode = mergedNode.Parent;
                }
                int i = goToRoot.Count - 1;
                mergedNode = root;
                while (i >= 0)
                {
                    TaxonomyNode correctNode = null;
                    foreach (TaxonomyNode child in mergedNode.Children)
                    {
                        if (child.ID == goToRoot[i].ID)
                        {
                            correctNode = child;
                            i--;
                            break;
                        }
                    }
                    if (correctNode == null)
                    {
                        return false;
                    }
                    mergedNode = correctNode;
                }
                if (i == goToRoot.Count - 1)
                {
                    shouldMergeOnLast = false;
                    mergedNode = root;
                }
            }

            if (shouldMergeOnLast)
            {
                if (mergedNode.Parent != null)
                {
                    mergedNode.MyType = TaxonomyNode.NodeType.LOAD_ON_EXPAND;
                    mergedNode.Parent.SetupChild(mergedNode);
                }
                // Drops the first child, which is the DUMMY placeholder that CreateTaxNode or
                // GetConceptsTaxonomy added. This step requires at least one child.
                mergedNode.RemoveChild(mergedNode.Children[0]);
                foreach (string child in children)
                {
                    TaxonomyNode childNode = CreateTaxNode(child, mergedNode);
                    // Contains on a KeyValuePair checks both the name and the kind, so a name
                    // recorded with another kind is not flagged.
                    if (lordarioSignature.Contains(new KeyValuePair<string, EntityKind>(child, EntityKind.Concept)))
                    {
                        childNode.IsInLordarioModule = true;
                    }
                    mergedNode.SetupChild(childNode);
                }
            }
            return true;

        }

        /// <summary>
        /// Builds an EN node and appends it to the name's list in listOfNode, so repeated names add
        /// entries rather than replacing them. Nodes of the default type CANT_EXPAND get a DUMMY
        /// child, which Merge removes before attaching real children.
        /// </summary>
        private TaxonomyNode CreateTaxNode(string name, TaxonomyNode parent, TaxonomyNode.NodeType nodeType = TaxonomyNode.NodeType.CANT_EXPAND, EntityKind entKind = EntityKind.Concept)
        {
            TaxonomyNodeEN childTaxNode = new TaxonomyNodeEN(this);
            childTaxNode.Kind = entKind;
            childTaxNode.MyType = nodeType;
            childTaxNode.Parent = parent;
            childTaxNode.SetupName(name);
            if (!listOfNode.ContainsKey(name))
            {
                listOfNode.Add(name, new List<TaxonomyNode>());
            }
            listOfNode[name].Add(childTaxNode);
            if (nodeType == TaxonomyNode.NodeType.CANT_EXPAND)
            {
                TaxonomyNodeEN dummyChild = new TaxonomyNodeEN(this);
                dummyChild.Kind = EntityKind.Concept;
                dummyChild.MyType = TaxonomyNode.NodeType.DUMMY;
                childTaxNode.SetupChild(dummyChild);
            }
            return childTaxNode;
        }

        /// <summary>
        /// Creates a fresh "thing" root with a DUMMY child. It does not touch listOfNode, so
        /// SetInModule("thing") never finds this node.
        /// </summary>
        private TaxonomyNode GetConceptsTaxonomy()
        {
            TaxonomyNodeEN thingNode = new TaxonomyNodeEN(this)
            {
                Kind = EntityKind.Concept,
                MyType = TaxonomyNode.NodeType.NORMAL,
            };
            thingNode.SetupName("thing");

            TaxonomyNodeEN dummyChild = new TaxonomyNodeEN(this);
            dummyChild.Kind = EntityKind.Concept;
            dummyChild.MyType = TaxonomyNode.NodeType.DUMMY;
            if (thingNode.Children.Count == 0)
            {
                thingNode.SetupChild(dummyChild);
            }

            return thingNode;
        }

        /// <summary>
        /// The collection is cleared in place, so views bound to it stay attached.
        /// lordarioSignature is not reset here; Reset clears it through ClearModule.
        /// </summary>
        private void Initialize()
        {
            Children.Clear();
            listOfNode = new Dictionary<string, List<TaxonomyNode>>();
            Children.Add(GetConceptsTaxonomy());
        }

        public void CreateTaxonomy()
        {
            Initialize();
        }

        /// <summary>
        /// With generate, newTaxo's current tree is ignored and a newly built root from it is
        /// merged instead.
        /// </summary>
        public void Merge(TaxonomyBrowser newTaxo, bool generate = false)
        {
            if (generate)
            {
                Merge(Children[0], newTaxo.GetConceptsTaxonomy());
            }
            else
            {
                Merge(Children[0], newTaxo.Children[0]);
            }
        }



        /// <summary>
        /// Strips a leading "a " or "an " with a case-sensitive ordinal match, so "a cat" becomes
        /// "cat" while "A cat" is kept as is. If nodes with the name already exist, they are all
        /// flagged and the method returns without querying the service.
        /// </summary>
        public void SetInModule(string toAdd, EntityKind kind)
        {
            if (toAdd.StartsWith("a ", StringComparison.Ordinal))
            {
                toAdd = toAdd.Substring(2);
            }
            else if (toAdd.StartsWith("an ", StringComparison.Ordinal))
            {
                toAdd = toAdd.Substring(3);
            }
            // When the same name is stored with another kind, the indexer overwrites it with the
            // new kind.
            if (!lordarioSignature.Contains(new KeyValuePair<string, EntityKind>(toAdd, kind)))
            {
                lordarioSignature[toAdd] = kind;
            }

            lock (locker)
            {
                if (listOfNode.ContainsKey(toAdd))
                {
                    foreach (TaxonomyNode node in listOfNode[toAdd])
                    {
                        node.IsInLordarioModule = true;
                    }
                    return;
                }
            }
            // Other kinds are only recorded in lordarioSignature and get no node.
            if (kind == EntityKind.Concept || kind == EntityKind.Instance)
            {
                Task asyncTask = new Task(() =>
                {
                    NameRequest nameReq = new NameRequest(NameProperty.CANONICAL_ENGLISH);

                    // An empty lookup result throws inside the task, so no node is added.
                    long entId = connData.connection.FindEntities(
                        new SingletonRequest(toAdd, (new InterpretationRequest()).Prefer(kind)))[0].entityId;

                    Name canonicalEnglish;
                    try
                    {
                        // A failed name lookup ends the task quietly without adding a node.
                        canonicalEnglish = connData.connection.GetEntityNames(kind, entId, nameReq)[0].names[0];
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // Creating the node and registering it in listOfNode under locker keeps this
                    // from overlapping the index reads in SetInModule and ClearModule.
                    lock (locker)
                    {
                        TaxonomyNode newNode = CreateTaxNode(toAdd, Children[0]);
                        Children[0].SetupChild(newNode);
                    }
                });
                asyncTask.Start();
            }
        }
        private void Add(TaxonomyNode root, TaxonomyNode toAdd)
        {
            if (!root.names.SetEquals(toAdd.names))
            {
                root.CopyNames(toAdd);
            }
            bool hasChildren = true;
            TaxonomyNode rootNode = root;
            TaxonomyNode newNode = toAdd;
            while (hasChildren)
            {
                TaxonomyNode addedNode = newNode.Children[0];
                TaxonomyNode readyNode = null;
                bool isEstablished = false;
                if (rootNode != null)
                {
                    foreach (TaxonomyNode child in rootNode.Children)
                    {
                        if (addedNode.names.SetEquals(child.names))
                        {
                            isEstablished = true;
                            child.IsExpanded = true;
                            readyNode = child;
                            break;
                        }
                    }
                }
                if (!isEstablished)
                {
                    if (rootNode.Children.Count == 1 && rootNode.Children[0].MyType == TaxonomyNode.NodeType.DUMMY)
                    {
                        rootNode.RemoveChild(rootNode.Children[0]);
                    }
                    rootNode.SetupChild(addedNode);
                    rootNode = addedNode;
                }
                else
                {
                    rootNode = readyNode;
                }
                newNode = newNode.Children[0];
                if (newNode.Children.Count == 0)
                {
                    hasChildren = false;
                }
                else
                {
                    addedNode.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Reconciles root with updated by name, recursively. Children that share a name are paired
        /// and merged, unmatched children of root are removed, and unmatched children of updated
        /// are attached as they are. For root children {A, B} and updated children {B, C}, B is
        /// merged, A is removed and C is attached.
        /// </summary>
        private void Merge(TaxonomyNode root, TaxonomyNode updated)
        {
            if (!root.names.SetEquals(updated.names))
            {
                root.CopyNames(updated);
            }
            List<TaxonomyNode> myList = updated.Children.ToList();
            List<TaxonomyNode> rootList = root.Children.ToList();
            int i = 0;
            while (i < myList.Count)
            {
                int j = 0;
                bool removed = false;
                while (j < rootList.Count)
                {
                    bool breaked = false;
                    if (TaxonomyNode.haveCommonName(rootList[j], myList[i]))
                    {
                        Merge(rootList[j], myList[i]);
                        rootList.RemoveAt(j);
                        breaked = true;

                        myList.RemoveAt(i);
                        removed = true;
                        // After the last updated child is matched, i equals the count, and the
                        // inner scan must stop before it reads myList[i].
                        if (i == myList.Count())
                        {
                            break;
                        }
                    }
                    if (!breaked)
                    {
                        j++;
                    }
                }
                if (!removed)
                {
                    i++;
                }
            }
            foreach (TaxonomyNode node in rootList)
            {
                root.RemoveChild(node);
            }
            foreach (TaxonomyNode node in myList)
            {
                root.SetupChild(node);
            }
        }

        /// <summary>
        /// Flags are only set, never cleared. Reassigning through the setter raises PropertyChanged
        /// even though the same collection comes back.
        /// </summary>
        public void updateAnnotationPropertyForNodes(AnnotationManager annotMan)
        {
            Children = appendAnnotationPropertyToNode(Children, annotMan);
        }

        private ObservableCollection<TaxonomyNode> appendAnnotationPropertyToNode(ObservableCollection<TaxonomyNode> children, AnnotationManager annotMan)
        {
            if(children != null && children.Count > 0)
            {
                foreach (TaxonomyNode child in children)
                {
                    if (annotMan.HasAnnotation(child.ENText))
                        child.HasAnnotation = true;
                    SortedObservableCollection<TaxonomyNode> newChildrenForChild = appendAnnotationPropertyToNode(child.Children,annotMan);
                    child.Children = newChildrenForChild;
                }
            }
            return children;
        }

        /// <summary>
        /// Same walk as above for the sorted collections that nodes keep as Children. Each level
        /// reassigns child.Children with the collection it was given.
        /// </summary>
        private SortedObservableCollection<TaxonomyNode> appendAnnotationPropertyToNode(SortedObservableCollection<TaxonomyNode> children, AnnotationManager annotMan)
        {
            if (children != null && children.Count > 0)
            {
                foreach (TaxonomyNode child in children)
                {
                    if (annotMan.HasAnnotation(child.ENText))
                        child.HasAnnotation = true;
                    SortedObservableCollection<TaxonomyNode> newChildrenForChild = appendAnnotationPropertyToNode(child.Children, annotMan);
                    child.Children = newChildrenForChild;
                }
            }
            return children;
        }

        /// <summary>
        /// Unflags every indexed node under locker, then replaces the signature.
        /// </summary>
        internal void ClearModule()
        {
            lock (locker)
            {
                foreach(KeyValuePair<string, List<TaxonomyNode>> pair in listOfNode)
                {
                    foreach(TaxonomyNode node in pair.Value)
                    {
                        node.IsInLordarioModule = false;
                    }
                }
            }
            lordarioSignature = new Dictionary<string, EntityKind>();
        }

        internal void Reset()
        {
            // Runs while listOfNode still holds the old nodes; Initialize then replaces the index
            // and the tree.
            ClearModule();
            Initialize();
        }
    }
}
