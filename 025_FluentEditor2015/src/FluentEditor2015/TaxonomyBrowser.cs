/*
 * Builds and maintains a lazily loaded concept tree for display, rooted at a single "thing" node
 * and filled from a Lordario reasoning service reached through connData. Each concept node starts
 * with an Empty placeholder child. When a node is queued for expansion, one background worker asks
 * the service for the node's subconcepts and instances and swaps the placeholder for real child
 * nodes. SetInModule records names with their kinds and flags the matching nodes; a concept or
 * individual not yet in the tree gets its chain of superconcepts fetched and grafted under the
 * root. Other merge methods reconcile the tree with another browser's tree, and annotation flags
 * are set by walking the tree recursively.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Lordario.ARS;
using Lordario.Client;
using System.Collections.ObjectModel;
using CNL.NET;
using System.ComponentModel;
using Lordario.Collections;
using Lordario.CNL;
using Lordario.CNL.EN;
using static Lordario.CNL.EN.endict;

namespace FluentEditor2015
{
    /// <summary>
    /// Tree model exposed through Children, which holds only the root node once Initialize has run;
    /// every other node hangs below that root.
    /// </summary>
    class TaxonomyBrowser : INotifyPropertyChanged, IInvokableProvider
    {
        /// <summary>
        /// tools is stored by the constructor.
        /// </summary>
        CNLTools tools;
        /// <summary>
        /// Names without a leading article, mapped to the entity kind last given to SetInModule;
        /// used to flag new nodes as part of the module.
        /// </summary>
        Dictionary<string, EntityKind> lordarioSignature = new Dictionary<string, EntityKind>();
        /// <summary>
        /// Connection to the reasoning service; every query uses connData.Lordario with
        /// connData.dbName, and errors are reported through NotifyConnectionException.
        /// </summary>
        LordarioInterop.LordarioInteropConnectionData connData;

        ObservableCollection<TaxonomyNode> children = new ObservableCollection<TaxonomyNode>();

        // attributes of tree
        Dictionary<string, List<TaxonomyNode>> listOfNode = new Dictionary<string, List<TaxonomyNode>>();

        /// <summary>
        /// Nodes waiting for expansion. The queue and isTaskStarted are only touched while holding
        /// locker, so at most one AppendConceptChildren loop drains it at a time.
        /// </summary>
        Queue<TaxonomyNode> nodeQueue = new Queue<TaxonomyNode>();

        /// <summary>
        /// Returned by GetInvokable, which is how this class fulfils IInvokableProvider.
        /// </summary>
        IInvokable invokable;

        bool isTaskStarted = false;

        /// <summary>
        /// gets and sets childrens of root node
        /// </summary>
        public ObservableCollection<TaxonomyNode> Children
        {
            get { return children; }
            set 
            { 
                children = value;

                // Raising PropertyChanged only when the whole collection is replaced lets a bound
                // view rebind after updateAnnotationPropertyForNodes reassigns Children.
                if (PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Children"));            
            }
        }

        object locker = new object();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="tools"></param>
        /// <param name="connData"></param>
        public TaxonomyBrowser(CNLTools tools, LordarioInterop.LordarioInteropConnectionData connData, IInvokable invokable)
        {
            this.tools = tools;
            this.connData = connData;
            this.invokable = invokable;
        }

        /// <summary>
        /// initializes taxonomy browser service
        /// </summary>
        private void Initialize()
        {
            // Rebuilds the tree from scratch: the root list is emptied and the name index reset.
            // lordarioSignature is kept here; Reset clears it first through ClearModule.
            this.Children.Clear();

            this.listOfNode = new Dictionary<string, List<TaxonomyNode>>();

            this.Children.Add(this.GetConceptsTaxonomy());

        }

        /// <summary>
        /// recreate taxonomy browser for given context DL terms
        /// </summary>
        public void CreateTaxonomy()
        {
            Initialize();
        }            

        /// <summary>
        /// adds new taxonom into currently existing
        /// </summary>
        /// <param name="newTaxo">new taxonomy to be added</param>
        public void Merge(TaxonomyBrowser newTaxo,bool generate =false)
        {
            // Needs this browser to have a root already. With generate true the other tree is
            // ignored and a bare root with only its placeholder is merged in, so this tree is cut
            // back to that state; otherwise this root is made to mirror the other browser's root.
            Merge(this.Children[0], generate ? newTaxo.GetConceptsTaxonomy() : (newTaxo.Children[0]));
        }

        /// <summary>
        /// creates new taxonomy node for given name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="nodeType"></param>
        /// <param name="entKind"></param>
        /// <returns></returns>
        private TaxonomyNode CreateTaxNode(string name, TaxonomyNode parent, TaxonomyNode.NodeType nodeType = TaxonomyNode.NodeType.Concept, EntityKind entKind = EntityKind.Concept)
        {
            TaxonomyNodeEN toRet = new TaxonomyNodeEN(this);
            toRet.Kind = entKind;
            toRet.MyType = nodeType;
            toRet.Parent = parent;

            // The node's display name is the raw name converted as a noun, but the name index
            // below is keyed by the raw name, which is what SetInModule and ClearModule look up.
            var nm = ENNameingConvention.ToDL(new EnName{id=name}, WordKind.Noun);
            toRet.SetupName(nm.id);

            // One name can have several nodes, for example a concept reached through two expanded
            // parents, so each key holds a list and every node with that name gets flagged.
            if (!listOfNode.ContainsKey(name))
                listOfNode.Add(name, new List<TaxonomyNode>());

            listOfNode[name].Add(toRet);

            // Concept nodes get an Empty placeholder child so the tree can show them as expandable
            // before their subconcepts are loaded; Merge later removes it. Individual nodes get
            // none.
            if (nodeType == TaxonomyNode.NodeType.Concept)
            {
                TaxonomyNodeEN toAdd = new TaxonomyNodeEN(this);
                toAdd.Kind = EntityKind.Concept;
                toAdd.MyType = TaxonomyNode.NodeType.Empty;
                toRet.SetupChild(toAdd);
            }
            
            return toRet;
        }

        /// <summary>
        /// gets std lordario concepts taxonomy
        /// </summary>
        /// <returns></returns>
        private TaxonomyNode GetConceptsTaxonomy()
        {
            // The root is always named "thing" and starts with one Empty placeholder child, which
            // Merge replaces when the root is expanded.
            TaxonomyNodeEN root = new TaxonomyNodeEN(this)
            {  
                Kind = EntityKind.Concept,
                MyType = TaxonomyNode.NodeType.Root 
            };
            root.SetupName("thing");
            TaxonomyNodeEN toAdd = new TaxonomyNodeEN(this);
            toAdd.Kind = EntityKind.Concept;
            toAdd.MyType = TaxonomyNode.NodeType.Empty;
            if (root.Children.Count == 0)
            {
                root.SetupChild(toAdd);
            }            

            return root;
        }

        /// <summary>
        /// selects what is in the lordario module
        /// </summary>
        /// <param name="toAdd"></param>
        /// <param name="kind"></param>
        public void SetInModule(string toAdd,EntityKind kind)
        {
            // Strips the leading article so the key matches the raw names used in listOfNode.
            toAdd = toAdd.StartsWith("a ") ? toAdd.Substring(2) : toAdd.StartsWith("an ") ? toAdd.Substring(3) : toAdd;

            // The key is checked with its kind; a name already stored under another kind takes
            // the new kind.
            if (!lordarioSignature.Contains(new KeyValuePair<string,EntityKind>(toAdd,kind)))
                lordarioSignature[toAdd] = kind;

            // If nodes for the name are already in the tree, they are only flagged. Otherwise,
            // only concepts and individuals lead to a background lookup; other kinds are just
            // recorded in lordarioSignature.
            if (listOfNode.ContainsKey(toAdd))
            {                
                foreach (var node in listOfNode[toAdd])
                {
                    node.IsInLordarioModule = true;
                }
            }
            else if (kind == EntityKind.Concept || kind == EntityKind.Individual)
            {
                Task tsk = new Task(()=>
                    {
                        try
                        {
                            string atoAdd = toAdd;
                            // Concept names are queried with the "a " article put back, while
                            // individual names are sent bare.
                            if (kind == EntityKind.Concept)
                                atoAdd = "a " + atoAdd;

                            bool leave = false;

                            TaxonomyNodeEN newNode = new TaxonomyNodeEN(this);
                            newNode.Kind = kind;
                            newNode.MyType = TaxonomyNode.NodeType.Concept;
                            newNode.IsInLordarioModule = true;
                            newNode.SetupName(atoAdd);

                            int numofparents = 0;
                            // The node is walked upward by following only the first superconcept
                            // each query returns. Each step wraps the current chain in a new
                            // parent node, so the finished chain has one node per level from the
                            // top superconcept down to the new entry.
                            while (!leave)
                            {
                                // The lookup is keyed by the queried name, so First().Value is the
                                // superconcept list for that single name.
                                var result = connData.Lordario.GetSuperConceptsFast(connData.dbName, new List<string> { atoAdd }, false, true).First().Value;
                                if (result.Count == 0)
                                    leave = true;
                                else
                                {                                    
                                    numofparents++;
                                    atoAdd = result[0];

                                    TaxonomyNodeEN newParent = new TaxonomyNodeEN(this);
                                    newParent.Kind = EntityKind.Concept;
                                    newParent.MyType = TaxonomyNode.NodeType.Concept;
                                    newParent.SetupName(atoAdd);
                                    newNode.Parent = newParent;
                                    newParent.Children.Add(newNode);

                                    newNode = newParent;
                                }
                            }

                            // A chain is grafted only when at least one superconcept was found; an
                            // entry with no superconcepts is not added to the tree. A "thing" node
                            // is put on top so that Add can align the chain with the existing root
                            // level by level.
                            if (numofparents > 0)
                            {
                                TaxonomyNodeEN newParent = new TaxonomyNodeEN(this);
                                newParent.MyType = TaxonomyNode.NodeType.Root;
                                newParent.SetupName("thing");

                                newNode.Parent = newParent;
                                newParent.Children.Add(newNode);                         

                                this.Add(this.Children[0], newParent);
                            }
                        }
                        catch (Exception ex)
                        {
                            connData.NotifyConnectionException(ex);
                        }
                    });
                tsk.Start();
            }
            
        }

        public void QueueNodesToAppend(TaxonomyNode parentNode)
        {
            // Individuals have no subconcepts or instances to load, so they are never queued.
            if (parentNode.MyType == TaxonomyNode.NodeType.Individual)
                return;
            lock (locker)
            {
                this.nodeQueue.Enqueue(parentNode);

                // When no worker is running, one is started with the node just queued. Because the
                // worker clears isTaskStarted under the same lock when it finds the queue empty, a
                // node queued concurrently is either picked up by that worker or starts a new one.
                if (!isTaskStarted)
                {
                    isTaskStarted = true;
                    TaxonomyNode node = nodeQueue.Dequeue();
                    Task tsk = new Task(() => AppendConceptChildren(node));
                    tsk.Start();
                }
            }
        }

        /// <summary>
        /// adds childrens to given node
        /// </summary>
        /// <param name="startingNode">node for which are we appending</param>
        public void AppendConceptChildren(TaxonomyNode startingNode)
        {
            bool goOn = true;
            TaxonomyNode nextNode = startingNode;
            // One iteration handles one node; the finally block takes the next node from the
            // queue, so a failure on one node does not stop the queued ones.
            while (goOn)
            {
                try
                {
                    // Skips the node, but still takes the next queued one, when the node is an
                    // individual or there is no live connection.
                    if (nextNode.MyType != TaxonomyNode.NodeType.Individual && connData != null && connData.IsConnected)
                    {
                        List<string> toRet = new List<string>();

                        string name = "";
                        // Builds the query name: a concept without an article gets "a " and any
                        // double quotes are removed. Example: ENText "dog" is sent as "a dog",
                        // while "an owl" is sent unchanged.
                        if (nextNode.Kind == EntityKind.Concept && !nextNode.ENText.StartsWith("a ") && !nextNode.ENText.StartsWith("an "))
                            name = "a ";
                        name += nextNode.ENText.Replace("\"", "");

                        var childresult = connData.Lordario.GetSubconceptsFast(connData.dbName, new List<string> { name }, true, false).First();                        
                        
                        foreach (var el in childresult.Value)
                        {
                            toRet.Add(el.StartsWith("a ") ? el.Substring(2) : el.StartsWith("an ") ? el.Substring(3) : el);
                        }

                        // The articles are stripped again so the subconcept names match the keys
                        // of listOfNode and lordarioSignature.
                        Merge(Children[0], nextNode, toRet);

                        var result = connData.Lordario.GetInstancesFast(connData.dbName, new List<string> { name }, true).First();
                        
                        foreach (var ins in result.Value)
                        {
                            TaxonomyNode newn = CreateTaxNode(ins, nextNode, TaxonomyNode.NodeType.Individual, EntityKind.Individual);

                            nextNode.Children.Add(newn);

                            // Instance names are checked as returned, with no articles removed,
                            // against lordarioSignature.
                            if (lordarioSignature.Contains(new KeyValuePair<string, EntityKind>(ins, EntityKind.Individual)))
                                newn.IsInLordarioModule = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    connData.NotifyConnectionException(exc);
                }
                finally
                {
                    lock (locker)
                    {
                        if (nodeQueue.Count() > 0)
                        {
                            nextNode = nodeQueue.Dequeue();
                        }
                        else
                        {
                            goOn = false;
                            isTaskStarted = false;
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Finds in the tree under root the node with the same ID as taxEl and replaces its
        /// placeholder with one concept node per name in children. It returns false, changing
        /// nothing, when children is null or the path to taxEl cannot be found.
        /// </summary>
        private bool Merge(TaxonomyNode root, TaxonomyNode taxEl, List<string> children)
        {
            if (children == null)
            {
                return false;
            }
            TaxonomyNode toExpand = root;
            bool childerAreNew = true;

            if (root.ID != taxEl.ID)
            {
                toExpand = taxEl;
                // parents receives taxEl's ancestors, starting with taxEl itself and leaving out
                // root; they are then matched from the top down by ID. Example: for the path
                // thing, animal, dog, parents is [dog, animal], and the walk matches animal under
                // root and then dog under animal.
                List<TaxonomyNode> parents = new List<TaxonomyNode>();
                while (toExpand != null)
                {
                    if (toExpand.ID != root.ID)
                    {
                        parents.Add(toExpand);
                    }
                    toExpand = toExpand.Parent;
                }
                int counter = parents.Count - 1;
                toExpand = root;
                while (counter >= 0)
                {
                    TaxonomyNode found = null;
                    foreach (TaxonomyNode node in toExpand.Children)
                    {
                        if (node.ID == parents[counter].ID)
                        {
                            found = node;
                            counter--;
                            break;
                        }
                    }
                    if (found == null)
                    {
                        return false;
                    }
                    toExpand = found;
                }
                if (counter == parents.Count - 1)
                {
                    childerAreNew = false;
                }
            }

            if (childerAreNew)
            {
                if (toExpand.Parent != null)
                {                    
                     toExpand.MyType = TaxonomyNode.NodeType.Individual;
                     toExpand.Parent.SetupChild(toExpand);
                }
                // Removes the first child, which for a concept node not yet expanded is the Empty
                // placeholder added when the node was created.
                toExpand.RemoveChild(toExpand.Children[0]);

                foreach (string subConcept in children)
                {
                    TaxonomyNode node = CreateTaxNode(subConcept, toExpand, TaxonomyNode.NodeType.Concept, EntityKind.Concept);
                    
                    // A subconcept is flagged only when it was recorded in SetInModule as a
                    // concept; an entry of another kind does not count.
                    if (lordarioSignature.Contains(new KeyValuePair<string,EntityKind>(subConcept,EntityKind.Concept)))
                        node.IsInLordarioModule = true;

                    toExpand.SetupChild(node);                    
                }
            }
            return true;
        }

        /// <summary>
        /// adds taxonomy element into the existing one
        /// </summary>
        private void Add(TaxonomyNode root, TaxonomyNode toAdd)
        {
            if (!root.names.SetEquals(toAdd.names))                       
                root.CopyNames(toAdd);

            bool goOn = true;

            TaxonomyNode existingNode = root;
            TaxonomyNode createdNode = toAdd;

            while (goOn)
            {
                // The chain is assumed to have exactly one child per level, so only Children[0] is
                // read; the loop stops once the chain's last node is reached.
                TaxonomyNode nodeToAdd = createdNode.Children[0];
                TaxonomyNode cNode = null;

                List<TaxonomyNode> nodesToMerge = new List<TaxonomyNode>();

                bool exists = false;
                if (existingNode != null)
                {
                    foreach (TaxonomyNode auxNode in existingNode.Children)
                    {
                        if (nodeToAdd.names.SetEquals(auxNode.names))
                        {
                            exists = true;
                            auxNode.IsExpanded = true;
                            cNode = auxNode;
                            break;
                        }
                    }
                }

                if (!exists)
                {
                    if (existingNode.Children.Count == 1 && existingNode.Children[0].MyType == TaxonomyNode.NodeType.Empty)
                    {
                        existingNode.RemoveChild(existingNode.Children[0]);
                    }
                    existingNode.SetupChild(nodeToAdd);
                    // Once a chain node has been attached, the later levels are compared against
                    // that node's own children, so they match and are only expanded.
                    existingNode = nodeToAdd;
                    
                }
                else
                {
                    existingNode = cNode;
                }
                createdNode = createdNode.Children[0];
                if (createdNode.Children.Count == 0)
                    goOn = false;
                else
                    nodeToAdd.IsExpanded = true;
            }
        }

        /// <summary>
        /// merges given node
        /// </summary>
        /// <param name="root"></param>
        /// <param name="updated"></param>
        private void Merge(TaxonomyNode root, TaxonomyNode updated)
        {
            if (!root.names.SetEquals(updated.names))            
                root.CopyNames(updated);

            List<TaxonomyNode> updatedChildren = updated.Children.ToList<TaxonomyNode>();
            var rchildren = root.Children.ToList<TaxonomyNode>();
            
            int i = 0;
            while (i < updatedChildren.Count)
            {                                
                int j=0;
                bool x1 = false;
                while (j < rchildren.Count)
                {
                    bool removed = false;
                    if (TaxonomyNode.haveCommonName(rchildren[j], updatedChildren[i]))
                    {                        
                        Merge(rchildren[j], updatedChildren[i]);
                        rchildren.RemoveAt(j);
                        removed = true;
                        // After a match, index i already names the next updated child, so i is not
                        // advanced and the scan of rchildren goes on from j; the break stops the
                        // scan once no updated child is left at index i.
                        updatedChildren.RemoveAt(i);
                        x1 = true;
                        if (i == updatedChildren.Count())
                            break;
                    }
                    if (!removed)
                        j++;
                }
                if (!x1)
                {
                    i++;
                }
            }

            foreach (TaxonomyNode n in rchildren)
            {
                root.RemoveChild(n);
            }

            foreach (TaxonomyNode n in updatedChildren)
            {
                root.SetupChild(n);
            }
        }

        /// <summary>
        /// updates 'HasAnnotation' property for nodes with annotations in root
        /// </summary>
        /// <param name="annotMan"></param>
        public void updateAnnotationPropertyForNodes(AnnotationManager annotMan)
        {
            Children = appendAnnotationPropertyToNode(Children, annotMan);
        }

        /// <summary>
        /// adds HasAnnotation property on tree nodes
        /// </summary>
        /// <param name="children"></param>
        /// <param name="annotMan"></param>
        /// <returns></returns>
        ObservableCollection<TaxonomyNode> appendAnnotationPropertyToNode(ObservableCollection<TaxonomyNode> children, AnnotationManager annotMan)
        {
            if (children != null && children.Count > 0)
            {
                foreach (TaxonomyNode child in children)
                {
                    if (annotMan.ContainsAnnotationSubject(child.ENText))
                        child.HasAnnotation = true;

                    var newChildren = appendAnnotationPropertyToNode(child.Children, annotMan);
                    // Each child's collection is reassigned with the same instance the recursive
                    // call returns.
                    child.Children = newChildren;
                }
            }

            return children;
        }

        /// <summary>
        /// Same walk for child collections of the sorted type; the recursive call in each version
        /// picks its overload from the static type of child.Children.
        /// </summary>
        SortedObservableCollection<TaxonomyNode> appendAnnotationPropertyToNode(SortedObservableCollection<TaxonomyNode> children, AnnotationManager annotMan)
        {
            if (children != null && children.Count > 0)
            {
                foreach (TaxonomyNode child in children)
                {
                    if (annotMan.ContainsAnnotationSubject(child.ENText))
                        child.HasAnnotation = true;

                    var newChildren = appendAnnotationPropertyToNode(child.Children, annotMan);
                    child.Children = newChildren;
                }
            }

            return children;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        /// <summary>
        /// Returns the invokable given to the constructor.
        /// </summary>
        public IInvokable GetInvokable()
        {
            return this.invokable;
        }

        /// <summary>
        /// clears module
        /// </summary>
        internal void ClearModule()
        {
            // Clears the module flag on every node in the name index and forgets all recorded
            // names, so later expansions flag nothing until SetInModule is called again.
            foreach(var pr in listOfNode)            
                foreach (var el in pr.Value)                
                    el.IsInLordarioModule = false;            

            lordarioSignature = new Dictionary<string, EntityKind>();
        }

        /// <summary>
        /// reset taxonomy
        /// </summary>
        internal void Reset()
        {
            // The module data is cleared before the tree is rebuilt, so the new root starts with
            // no flagged names.
            ClearModule();
            Initialize();
        }

    }
}
