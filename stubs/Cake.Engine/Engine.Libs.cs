// Stand-in for the CAKE engine (assembly Cake.Engine), the part the Cake libraries call (020 sample
// extensions, 021 transformations): relationships of an artifact with ordered, positioned KEs, the
// LTL semantics, measurement/number/verb word types, synonyms and hierarchies. In memory, computed
// from what the engine holds; written from the callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine.Enums;

namespace Cake.Engine
{
    public partial class CAKEEngine
    {
        private readonly Dictionary<string, SemanticItem> libsSemantics = new Dictionary<string, SemanticItem>();
        private readonly Dictionary<string, Term_Tag> libsTermTags = new Dictionary<string, Term_Tag>();
        private ArtifactType objectArtifactType;

        /// <summary>Semantic of the name (made on first use), under the parent when given.</summary>
        private SemanticItem LibsSemantic(string name, SemanticItem parent = null)
        {
            if (!libsSemantics.TryGetValue(name, out SemanticItem semantic))
            {
                semantic = CreateSemantic(name, SemanticType.Relationship);
                semantic.Parent = parent;
                semantic.State = CAKEElementState.Saved;
                libsSemantics[name] = semantic;
            }
            return semantic;
        }

        private Term_Tag LibsTermTag(string name)
        {
            if (!libsTermTags.TryGetValue(name, out Term_Tag tag))
                libsTermTags[name] = tag = AddTermTag(name);
            return tag;
        }

        public SemanticItem Semantics_LTL_Generation => LibsSemantic("LTL generation");
        public SemanticItem Semantics_LTL_State_Condition => LibsSemantic("LTL condition", Semantics_LTL_Generation);
        public SemanticItem Semantics_LTL_State_Or_Condition => LibsSemantic("LTL or condition", Semantics_LTL_State_Condition);
        public SemanticItem Semantics_LTL_State_And_Condition => LibsSemantic("LTL and condition", Semantics_LTL_State_Condition);
        public SemanticItem Semantics_LTL_State_Action => LibsSemantic("LTL action", Semantics_LTL_Generation);
        public SemanticItem Semantics_LTL_State_or_Action => LibsSemantic("LTL or action", Semantics_LTL_State_Action);
        public SemanticItem Semantics_LTL_State_and_Action => LibsSemantic("LTL and action", Semantics_LTL_State_Action);
        public SemanticItem Semantics_LTL_Unary_Operators => LibsSemantic("LTL unary operator");
        public SemanticItem Semantics_LTL_Unary_Operators_Always => LibsSemantic("LTL always", Semantics_LTL_Unary_Operators);
        public SemanticItem Semantics_LTL_Unary_Operators_Eventually => LibsSemantic("LTL eventually", Semantics_LTL_Unary_Operators);
        public SemanticItem Semantics_LTL_Unary_Operators_Negation => LibsSemantic("LTL negation", Semantics_LTL_Unary_Operators);
        public SemanticItem Semantics_LTL_Unary_Operators_Next => LibsSemantic("LTL next", Semantics_LTL_Unary_Operators);
        public SemanticItem Semantics_LTL_Unary_Operators_Release => LibsSemantic("LTL release", Semantics_LTL_Unary_Operators);
        public SemanticItem Semantics_LTL_Unary_Operators_Until => LibsSemantic("LTL until", Semantics_LTL_Unary_Operators);
        public SemanticItem Semantics_LTL_Links_Or => LibsSemantic("LTL or");
        public SemanticItem Semantics_LTL_Links_And => LibsSemantic("LTL and");
        public SemanticItem Semantics_LTL_Equivalent => LibsSemantic("LTL equivalent");
        public SemanticItem Semantics_LTL_End => LibsSemantic("LTL end");
        public SemanticItem Semantics_VerbToBe_JP => LibsSemantic("verb to be (Japanese)");

        /// <summary>Makes the LTL semantics (and their parents) that are still missing.</summary>
        public bool CreateAllLTLSemantics()
        {
            return new[] { Semantics_LTL_State_Or_Condition, Semantics_LTL_State_And_Condition, Semantics_LTL_State_or_Action, Semantics_LTL_State_and_Action,
                Semantics_LTL_Unary_Operators_Always, Semantics_LTL_Unary_Operators_Eventually, Semantics_LTL_Unary_Operators_Negation, Semantics_LTL_Unary_Operators_Next,
                Semantics_LTL_Unary_Operators_Release, Semantics_LTL_Unary_Operators_Until, Semantics_LTL_Links_Or, Semantics_LTL_Links_And, Semantics_LTL_Equivalent, Semantics_LTL_End }.All(s => s != null);
        }

        public Term_Tag VerbToBEType => LibsTermTag("VerbToBe");
        public Term_Tag VerbType => LibsTermTag("Verb");
        public Term_Tag MeasurementUnitType => LibsTermTag("MeasurementUnit");
        public Term_Tag NumberType => LibsTermTag("Number");

        /// <summary>Whether the working language is written without spaces (Japanese).</summary>
        public bool NeedsJapaneseTokenizer => WorkingLanguage?.TwoLetterLanguage == "jp" || WorkingLanguage?.TwoLetterLanguage == "ja";

        /// <summary>The type of the artifacts that hold indexed texts (made on first use).</summary>
        public ArtifactType ObjectArtifactType
        {
            get
            {
                if (objectArtifactType == null)
                {
                    objectArtifactType = ArtifactTypeFromName("Object", false) ?? new ArtifactType(this, "Object");
                    objectArtifactType.Save(false);
                }
                return objectArtifactType;
            }
        }

        /// <summary>The semantic of the code (SemanticItemFromCode).</summary>
        public SemanticItem SemanticItemFromJC(int jc)
        {
            return SemanticItemFromCode(jc);
        }

        /// <summary>The term of the name and kind; made when create is set, else null when missing.</summary>
        public Term Term(string name, Term_Tag kind, bool create)
        {
            Term term = Terms.Values.FirstOrDefault(t => t.State != CAKEElementState.Deleted && t.Kind == kind && string.Compare(t.Name, name, true) == 0);
            if (term == null && create)
                term = CreateTerm(name, PivotLanguage, kind);
            return term;
        }

        /// <summary>The terms of the kind and of its child kinds, by code.</summary>
        public Dictionary<int, Term> TermsByKindAndChildren(Term_Tag kind)
        {
            var kinds = new HashSet<Term_Tag> { kind };
            kinds.UnionWith(kind?.SortedTermTagChildren ?? Enumerable.Empty<Term_Tag>());
            return Terms.Values.Where(t => t.State != CAKEElementState.Deleted && kinds.Contains(t.Kind)).ToDictionary(t => t.InternalCode);
        }

        /// <summary>
        /// The terms on the way from the parent down to the child in the composition and
        /// hierarchy relationships (parent first), or null when the child is not under the parent.
        /// </summary>
        public HashSet<Term> SCM_Parent_ChildHierarchy(Term parent, Term child)
        {
            var links = RSHPs(Semantics_Composition).Concat(RSHPs(Semantics_GeneralizationSpecialization)).ToList();
            var cameFrom = new Dictionary<Term, Term> { { parent, null } };
            var queue = new Queue<Term>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                Term term = queue.Dequeue();
                if (term == child)
                {
                    var path = new List<Term>();
                    for (Term step = child; step != null; step = cameFrom[step])
                        path.Insert(0, step);
                    return new HashSet<Term>(path);
                }
                foreach (Term next in links.Where(r => r.A.Term == term).Select(r => r.B.Term))
                {
                    if (!cameFrom.ContainsKey(next))
                    {
                        cameFrom[next] = term;
                        queue.Enqueue(next);
                    }
                }
            }
            return null;
        }

        /// <summary>A composition from the whole to the part, kept in the engine and in the artifact.</summary>
        public RSHP CreateAggregationRSHP(Term whole, Term part, Artifact artifact)
        {
            RSHP rshp = AddRSHP(Semantics_Composition, whole, part, null);
            if (artifact != null && !artifact.RSHPs.Contains(rshp))
                artifact.RSHPs.Add(rshp);
            return rshp;
        }
    }

    public partial class CakeIntegerDictionary<T>
    {
        /// <summary>The elements of the list by their internal code (by position for other items).</summary>
        public static implicit operator CakeIntegerDictionary<T>(List<T> list)
        {
            if (list == null)
                return null;
            var dictionary = new CakeIntegerDictionary<T>();
            for (int i = 0; i < list.Count; i++)
                dictionary[list[i] is CMElement element ? element.InternalCode : i] = list[i];
            return dictionary;
        }
    }

    /// <summary>An ordered set: each item once, in the order added, reachable by index.</summary>
    public class TRCHashSet<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly HashSet<T> set = new HashSet<T>();

        public int Count => items.Count;

        public T this[int index] => items[index];

        public bool Add(T item)
        {
            if (!set.Add(item))
                return false;
            items.Add(item);
            return true;
        }

        public bool Remove(T item)
        {
            return set.Remove(item) && items.Remove(item);
        }

        public bool Contains(T item)
        {
            return set.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator TRCHashSet<T>(List<T> list)
        {
            if (list == null)
                return null;
            var result = new TRCHashSet<T>();
            foreach (T item in list)
                result.Add(item);
            return result;
        }
    }

    public partial class Artifact
    {
        /// <summary>An artifact of the engine; codeInSource and parent as the indexer names them.</summary>
        public Artifact(CAKEEngine engine, string name, ArtifactType artifactType, string codeInSource, object parent, Language language)
            : this(engine, name, artifactType, parent as Artifact, codeInSource, language)
        {
        }

        public string Description { get; set; }

        /// <summary>The first meta of the tag, or null.</summary>
        public Meta MetaPropertiesByTagFirstMeta(string tag)
        {
            return MetaProperties.FirstOrDefault(m => m.State != CAKEElementState.Deleted && m.TagAsString == tag);
        }

        public Meta get_MetaPropertiesByTagFirstMeta(string tag, bool load)
        {
            return MetaPropertiesByTagFirstMeta(tag);
        }
    }

    public partial class Term
    {
        private HashSet<Term> SynonymSet => new HashSet<Term>(Engine?.RSHPs(Engine.Semantics_EquivalenceType).Where(r => r.A.Term == this || r.B.Term == this).Select(r => r.A.Term == this ? r.B.Term : r.A.Term) ?? Enumerable.Empty<Term>());

        public bool HasSynonyms()
        {
            return SynonymSet.Count > 0;
        }

        public HashSet<Term> Synonyms()
        {
            return SynonymSet;
        }

        public string GetFormattedNormalizedName()
        {
            return NormalizedName;
        }
    }

    public partial class SemanticItem
    {
        public int JC
        {
            get { return InternalCode; }
            set { InternalCode = value; }
        }

        /// <summary>The parents of the semantic, up to the root.</summary>
        public HashSet<SemanticItem> AllParentSemanticItems()
        {
            var parents = new HashSet<SemanticItem>();
            for (SemanticItem parent = Parent; parent != null && parents.Add(parent); parent = parent.Parent)
            {
            }
            return parents;
        }

        /// <summary>The terms in this cluster.</summary>
        public HashSet<Term> Terms()
        {
            return new HashSet<Term>(Engine?.Terms.Values.Where(t => t.State != CAKEElementState.Deleted && t.Clusters.Contains(this)) ?? Enumerable.Empty<Term>());
        }
    }

    public partial class RSHP
    {
        private readonly List<KE> moreKEs = new List<KE>();

        public RSHP()
        {
        }

        /// <summary>A relationship of the kind inside the artifact.</summary>
        public RSHP(Artifact artifact, SemanticItem kind)
        {
            Semantic = kind;
            Artifact = artifact;
            Engine = artifact.Engine;
            InternalCode = Engine?.NextCode() ?? 0;
            State = CAKEElementState.New;
            artifact.RSHPs.Add(this);
        }

        public SemanticItem Kind
        {
            get { return Semantic; }
            set { Semantic = value; }
        }

        public SemanticItem SubKind { get; set; }

        public Artifact Artifact { get; set; }

        /// <summary>The indexing pattern that recognised the relationship.</summary>
        public Pattern PatternThatProducesThisRSHP { get; set; }

        /// <summary>All KEs: A, B and the further ones of a relationship of more than two.</summary>
        public IEnumerable<KE> AllKEs => new[] { A, B }.Where(k => k != null).Concat(moreKEs);

        public IEnumerable<KE> KEs_OrderedByPosition => AllKEs.OrderBy(k => k.Position).ThenBy(k => k.Concept_order).ToList();

        /// <summary>The KEs of the relationship's words (concept orders up to 2) by position, then the operator KEs by concept order.</summary>
        public IEnumerable<KE> KEs_OrderedByPositionFirstAndFinallyConceptOrder => AllKEs.OrderBy(k => k.Concept_order > 2 ? 1 : 0).ThenBy(k => k.Concept_order > 2 ? k.Concept_order : k.Position).ToList();

        internal void Attach(KE ke)
        {
            if (A == null)
                A = ke;
            else if (B == null)
                B = ke;
            else
                moreKEs.Add(ke);
        }

        /// <summary>Takes the relationship out of its artifact and of the engine.</summary>
        public bool Remove()
        {
            bool removed = Artifact?.RSHPs.Remove(this) == true;
            State = CAKEElementState.Deleted;
            if (Engine != null && Engine.DeleteRSHP(this))
                removed = true;
            return removed;
        }
    }

    public partial class KE
    {
        public KE()
        {
        }

        /// <summary>The term as the next KE of the relationship.</summary>
        public KE(RSHP rshp, Term term) : this(rshp, term, 0, rshp.AllKEs.Count())
        {
        }

        /// <summary>The term in the relationship with its role (concept order) and its position in the text.</summary>
        public KE(RSHP rshp, Term term, int conceptOrder, int position)
        {
            RSHP = rshp;
            Term = term;
            Semantic = rshp.Kind;
            Concept_order = conceptOrder;
            Position = position;
            InternalCode = rshp.Engine?.NextCode() ?? 0;
            rshp.Attach(this);
        }

        public RSHP RSHP { get; set; }

        public int Concept_order { get; set; }

        public int Position { get; set; }
    }

    public partial class Pattern
    {
        public int InternalCode { get; set; }

        public string Name { get; set; }

        public List<Pattern> SubPatterns { get; } = new List<Pattern>();

        /// <summary>The sub-patterns at every depth, by code; end tells the walk is complete.</summary>
        public ReadOnlyDictionary<int, Pattern> AllSubPatterns(ref bool end)
        {
            var all = new Dictionary<int, Pattern>();
            var stack = new Stack<Pattern>(SubPatterns);
            while (stack.Count > 0)
            {
                Pattern pattern = stack.Pop();
                if (pattern != null && !all.ContainsKey(pattern.InternalCode))
                {
                    all[pattern.InternalCode] = pattern;
                    foreach (Pattern sub in pattern.SubPatterns)
                        stack.Push(sub);
                }
            }
            end = true;
            return new ReadOnlyDictionary<int, Pattern>(all);
        }
    }

    /// <summary>A dictionary that can't be changed, over the given one.</summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }
    }
}

namespace Cake
{
    using Cake.Engine;

    public static class LibsExtensions
    {
        /// <summary>A semantic's name as shown to users.</summary>
        public static string GetFormattedSemantic(this string name)
        {
            return name?.Trim();
        }
    }
}
