// The taxonomy tree node (namespace CNL.NET): a named entity of the
// taxonomy with its kind, children and flags, as the taxonomy browser, tree control and converters
// use it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Lordario.ARS;
using Lordario.Collections;

namespace CNL.NET
{
    public class TaxonomyNode : INotifyPropertyChanged, IComparable<TaxonomyNode>
    {
        public enum NodeType
        {
            Root, Concept, Empty, Individual, NORMAL, DUMMY, CANT_EXPAND, LOAD_ON_EXPAND,
            Class, Attribute, TaggedRole, CONCEPT, ROLE, ATTRIBUTE,
            kInterface, kValuesList, kCollectionList, kComplementList
        }

        static int lastId;

        public TaxonomyNode()
        {
            ID = System.Threading.Interlocked.Increment(ref lastId);
            Children = new SortedObservableCollection<TaxonomyNode>();
        }

        public int ID { get; private set; }
        public NodeType MyType { get; set; }
        public EntityKind Kind { get; set; }
        public TaxonomyNode Parent { get; set; }
        public SortedObservableCollection<TaxonomyNode> Children { get; set; }

        string name;
        /// <summary>The DL name of the entity.</summary>
        public string Name { get { return name; } }
        /// <summary>The names of the entity (its equal names share the node).</summary>
        public HashSet<string> names { get { return new HashSet<string> { name }; } }

        /// <summary>True when the two nodes share a name.</summary>
        public static bool haveCommonName(TaxonomyNode a, TaxonomyNode b)
        {
            return a.names.Overlaps(b.names);
        }
        /// <summary>The name as controlled English shows it.</summary>
        public virtual string ENText { get { return name; } }

        bool isImported, isInModule, hasAnnotation, isExpanded;
        public bool IsExpanded { get { return isExpanded; } set { isExpanded = value; Changed("IsExpanded"); } }
        public bool IsImported { get { return isImported; } set { isImported = value; Changed("IsImported"); } }
        public bool IsInLordarioModule { get { return isInModule; } set { isInModule = value; Changed("IsInLordarioModule"); } }
        public bool HasAnnotation { get { return hasAnnotation; } set { hasAnnotation = value; Changed("HasAnnotation"); } }

        public void SetupName(string dlName)
        {
            name = dlName;
            Changed("Name");
            Changed("ENText");
        }

        public void SetupChild(TaxonomyNode child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public void RemoveChild(TaxonomyNode child)
        {
            Children.Remove(child);
        }

        /// <summary>Takes the name and flags of another node for the same entity.</summary>
        public void CopyNames(TaxonomyNode other)
        {
            SetupName(other.name);
            Kind = other.Kind;
            IsImported = other.IsImported;
            IsInLordarioModule = other.IsInLordarioModule;
        }

        public int CompareTo(TaxonomyNode other)
        {
            return string.Compare(ENText, other == null ? null : other.ENText, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() { return ENText; }

        public event PropertyChangedEventHandler PropertyChanged;
        void Changed(string p)
        {
            var h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(p));
        }
    }
}
