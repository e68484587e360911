// Stand-in for the CAKE engine object model (assembly Cake.Engine): the elements the web
// service reads and writes (terms, languages, semantics, relationships, users, metas), held in
// memory by CAKEEngine. Only the members the callers use; written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine.Enums;
using Newtonsoft.Json;

namespace Cake.Engine.Enums
{
    public enum CAKEElementState
    {
        New,
        Saved,
        Modified,
        Deleted,
        deleted = Deleted,
        Removed,
        Eliminated
    }

    /// <summary>Kinds of artifact the callers name by number.</summary>
    public enum ArtifactTypes
    {
        OntologyStatNode = 700000
    }

    public enum SuggestionStatus
    {
        Pending,
        Accepted,
        Rejected
    }

    public enum SemanticType
    {
        Class,
        Cluster,
        Relationship
    }
}

namespace Cake.Engine
{
    public enum TermStatus
    {
        None,
        Draft,
        InReview,
        inReview = InReview,
        Accepted,
        Approved,
        Verified = Approved,
        Rejected,
        Reported,
        Translated,
        OutOfDate,
        notReady
    }

    public enum Permission
    {
        None = 0,
        read = 1,
        edit = 2,
        translator = 4,
        user = 8,
        admin = 16,
        FullPermissions = 32
    }

    /// <summary>Dictionary of engine elements keyed by internal code.</summary>
    public partial class CakeIntegerDictionary<T> : Dictionary<int, T>
    {
    }

    /// <summary>Base of every stored element: code, state and owning engine.</summary>
    public class CMElement
    {
        public int InternalCode { get; set; }

        public CAKEElementState State { get; set; }

        [JsonIgnore]
        public CAKEEngine Engine { get; set; }

        public bool Save()
        {
            return Save(true);
        }

        public virtual bool Save(bool incremental)
        {
            if (State == CAKEElementState.New || State == CAKEElementState.Modified)
                State = CAKEElementState.Saved;
            return true;
        }

        public bool Save(bool incremental, System.Data.IDbTransaction transaction)
        {
            return Save(incremental);
        }
    }

    public class Term_Tag : CMElement
    {
        public string Name { get; set; }

        public string NameFormat => Name;

        public string Description { get; set; }

        public string DescriptionFormat => Description ?? Name;

        public string Comments { get; set; }

        [JsonIgnore]
        public IEnumerable<Term_Tag> SortedTermTagChildren => Enumerable.Empty<Term_Tag>();

        public override string ToString()
        {
            return Name;
        }
    }

    public partial class Language : CMElement
    {
        public int JC
        {
            get { return InternalCode; }
            set { InternalCode = value; }
        }

        public string WordLanguage { get; set; }

        public string Name => WordLanguage;

        public string NameFormat => WordLanguage;

        public string TwoLetterISORegion { get; set; }

        public string TwoLetterLanguage { get; set; }

        public string Comments { get; set; }

        [JsonIgnore]
        public Language GenericLanguage_Simple { get; set; }

        public bool IsChild => GenericLanguage_Simple != null && GenericLanguage_Simple != this;

        public bool IsParent => Engine != null && Engine.Languages.Values.Any(l => l != this && l.GenericLanguage_Simple == this);

        [JsonIgnore]
        public IEnumerable<Language> SortedLanguageChildren => Engine?.Languages.Values.Where(l => l != this && l.GenericLanguage_Simple == this).OrderBy(l => l.WordLanguage);

        public string TwoLetterISORegionName()
        {
            return TwoLetterISORegion;
        }

        public int TermsCount => Terms().Count;

        public List<Term> Terms()
        {
            return Engine.Terms.Values.Where(t => t.Language == this && t.State != CAKEElementState.Deleted).ToList();
        }

        public override string ToString()
        {
            return WordLanguage;
        }
    }

    public class ArtifactType : CMElement
    {
        public ArtifactType()
        {
        }

        public ArtifactType(CAKEEngine engine, string name)
        {
            Engine = engine;
            Name = name;
            InternalCode = engine.NextCode();
        }

        public int JC
        {
            get { return InternalCode; }
            set { InternalCode = value; }
        }

        public string Name { get; set; }

        /// <summary>Saving puts the type into the engine.</summary>
        public override bool Save(bool incremental)
        {
            if (Engine != null)
                Engine.ArtifactTypes[JC] = this;
            return base.Save(incremental);
        }
    }

    public partial class Artifact : CMElement
    {
        public Artifact()
        {
        }

        public Artifact(CAKEEngine engine, string name, ArtifactType artifactType, Artifact parent, string codeInSource, Language language)
        {
            Engine = engine;
            Name = name;
            ArtifactType = artifactType;
            CodeInSource = codeInSource;
            Language = language;
            InternalCode = engine.NextCode();
        }

        public string Name { get; set; }

        public string CodeInSource { get; set; }

        [JsonIgnore]
        public ArtifactType ArtifactType { get; set; }

        [JsonIgnore]
        public Language Language { get; set; }

        [JsonIgnore]
        public List<Meta> MetaProperties { get; } = new List<Meta>();

        /// <summary>The relationships the artifact holds (a language content artifact: its translations).</summary>
        [JsonIgnore]
        public List<RSHP> RSHPs { get; } = new List<RSHP>();

        public int SavedTimes { get; private set; }

        public bool SaveIncremental()
        {
            SavedTimes++;
            return Save(true);
        }

        /// <summary>Saving puts the artifact into the engine; its deleted metas go.</summary>
        public override bool Save(bool incremental)
        {
            MetaProperties.RemoveAll(m => m.State == CAKEElementState.Deleted);
            if (Engine != null && this != Engine.DomainArtifact)
                Engine.Artifacts[InternalCode] = this;
            return base.Save(incremental);
        }
    }

    public class Meta : CMElement
    {
        public Meta()
        {
        }

        /// <summary>A meta of the artifact, tagged.</summary>
        public Meta(Artifact artifact, bool isNew, string tag, string value)
        {
            Artifact = artifact;
            Engine = artifact.Engine;
            TagAsString = tag;
            ValueAsString = value;
            InternalCode = Engine?.NextCode() ?? 0;
            artifact.MetaProperties.Add(this);
        }

        public string TagAsString { get; set; }

        public string ValueAsString { get; set; }

        [JsonIgnore]
        public Artifact Artifact { get; set; }

        [JsonIgnore]
        public Term Owner { get; set; }

        public bool Delete()
        {
            State = CAKEElementState.Deleted;
            Artifact?.MetaProperties.Remove(this);
            return Owner != null && Owner.Metas.Remove(this);
        }
    }

    public class Suggestion : CMElement
    {
        public Term Term1 { get; set; }

        public Term Term2 { get; set; }

        public SuggestionStatus Status { get; set; }
    }

    public partial class Term : CMElement
    {
        internal readonly Dictionary<Language, Term> Translations = new Dictionary<Language, Term>();
        internal readonly List<Meta> Metas = new List<Meta>();

        public string Name { get; set; }

        public string NormalizedName => Name;

        public string NormalizedNameFormat => Name;

        public string ScopeNote { get; set; }

        public string ScopeNoteB { get; set; }

        public string FreeText { get; set; }

        public string FreeTextB { get; set; }

        public string HistoryNote { get; set; }

        public string Sources { get; set; }

        public string Acc_Alias { get; set; }

        public string Acc_Key { get; set; }

        public string Acc_ShpCode { get; set; }

        public string ClassificationCode { get; set; }

        public Language Language { get; set; }

        public Term_Tag Kind { get; set; }

        public string TermTagDescriptionFormat => Kind?.DescriptionFormat;

        public TermStatus Status { get; set; }

        public bool IsSynonym { get; set; }

        public bool IsVariabilityTerm { get; set; }

        [JsonIgnore]
        public List<SemanticItem> Clusters { get; } = new List<SemanticItem>();

        [JsonIgnore]
        public Term TranslationInPivot { get; internal set; }

        public bool IsPivotLanguage()
        {
            return Engine != null && Language == Engine.PivotLanguage;
        }

        public Term GetTranslationTerm(Language language)
        {
            if (language == null)
                return null;
            if (language == Language)
                return this;
            Term pivot = IsPivotLanguage() ? this : TranslationInPivot;
            if (pivot == null)
                return null;
            if (language == pivot.Language)
                return pivot;
            return pivot.Translations.TryGetValue(language, out Term translation) ? translation : null;
        }

        public IEnumerable<Meta> GetMetasOfThisTerm(bool load = true)
        {
            return Metas.ToList();
        }

        /// <summary>A head term: other terms are its synonyms.</summary>
        public bool IsHead => Engine != null && Engine.RSHPs(Engine.Semantics_EquivalenceType).Any(r => r.A.Term == this);

        /// <summary>The relationships of the term, of the semantic (of any when null), by code.</summary>
        public CakeIntegerDictionary<RSHP> GetRSHPsWhereInvolved(SemanticItem semantic)
        {
            var result = new CakeIntegerDictionary<RSHP>();
            foreach (var rshp in Engine.RSHPsOfTerm(this).Where(r => semantic == null || r.Semantic == semantic))
                result[rshp.InternalCode] = rshp;
            return result;
        }

        /// <summary>The terms right above this one in the semantic's hierarchy.</summary>
        public HashSet<Term> GetAscendantsForSemantic(SemanticItem semantic)
        {
            return Engine.RSHPs(semantic).Where(r => r.B.Term == this).Select(r => r.A.Term).ToHashSet();
        }

        public Meta CreateSimpleMetaInThisTerm(string tag, string value, bool save = true, bool incremental = true)
        {
            var meta = new Meta { TagAsString = tag, ValueAsString = value, Owner = this, Engine = Engine, Artifact = Engine?.DomainArtifact, InternalCode = Engine?.NextCode() ?? 0 };
            Metas.Add(meta);
            if (save)
                meta.Artifact?.SaveIncremental();
            return meta;
        }

        /// <summary>The main term the synonym stands for (the term itself when it is no synonym).</summary>
        public Term FirstHeadTerm(Artifact artifact = null)
        {
            return Engine?.RSHPs(Engine.Semantics_EquivalenceType).FirstOrDefault(r => r.B.Term == this)?.A.Term ?? this;
        }

        /// <summary>A translation must not stand in the language of the term it translates.</summary>
        public bool CheckLanguageConsistency()
        {
            if (IsPivotLanguage())
                return Translations.All(p => p.Value.Language == p.Key && p.Key != Language);
            return TranslationInPivot == null || TranslationInPivot.Language != Language;
        }

        public bool IsRoot(SemanticItem semantic)
        {
            return Engine.IsRootIn(this, semantic);
        }

        public bool get_IsRoot(SemanticItem semantic)
        {
            return IsRoot(semantic);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public partial class SemanticItem : Term
    {
        public string NameFormat => Name;

        public string Description
        {
            get { return ScopeNote; }
            set { ScopeNote = value; }
        }

        public SemanticType Type { get; set; }

        public string RoleA { get; set; }

        public string RoleB { get; set; }

        public string RoleAbreviationA { get; set; }

        public string RoleAbreviationB { get; set; }

        public bool IsSymmetrical { get; set; }

        public bool ReflexiveAllowed { get; set; }

        public bool LoopsAllowed { get; set; }

        public bool TransitiveAllowed { get; set; }

        public bool IsRotatedConcept { get; set; }

        public byte DefaultPonderation { get; set; }

        public int KmCode { get; set; }

        [JsonIgnore]
        public SemanticItem Parent { get; set; }

        [JsonIgnore]
        public IEnumerable<SemanticItem> SortedSemanticChildren => Engine?.Semantics.Values.Where(s => s.Parent == this && s.State != CAKEElementState.Deleted).OrderBy(s => s.Name);
    }

    /// <summary>The node of a term inside the graph of one semantic.</summary>
    public partial class KE
    {
        public int InternalCode { get; set; }

        public Term Term { get; set; }

        [JsonIgnore]
        public SemanticItem Semantic { get; set; }
    }

    /// <summary>A relationship of one semantic from A to B (in hierarchies A is the parent).</summary>
    public partial class RSHP : CMElement
    {
        public SemanticItem Semantic { get; set; }

        public KE A { get; set; }

        public KE B { get; set; }

        [JsonIgnore]
        public List<KE> KEs => AllKEs.ToList();

        public string Role { get; set; }
    }

    public class User : CMElement
    {
        public string Name { get; set; }

        public string Login { get; set; }

        [JsonIgnore]
        public string Password { get; set; }

        public Permission Permission { get; set; }

        [JsonIgnore]
        public List<Language> Languages { get; } = new List<Language>();
    }

    public class Affix { }

    public partial class Pattern { }

    public class Qualification { }

    public static class PermisionExTensions
    {
        /// <summary>Permission named by a role text, else the default.</summary>
        public static Permission GetExpectedPermissionPermission_Smart(string role, Permission defaultPermission)
        {
            if (!string.IsNullOrWhiteSpace(role) && Enum.TryParse(role.Trim(), true, out Permission permission))
                return permission;
            return defaultPermission;
        }
    }

    public class BuiltInRules
    {
        public bool IMO_User2Languages(User user, List<Language> languages)
        {
            if (user == null)
                return false;
            user.Languages.Clear();
            user.Languages.AddRange(languages.Where(l => l != null).Distinct());
            user.State = CAKEElementState.Modified;
            return true;
        }
    }
}
