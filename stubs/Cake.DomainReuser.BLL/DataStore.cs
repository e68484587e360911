// Stand-in for the CAKE domain layer (assembly Cake.DomainReuser.BLL): the DataStore of a
// session and its repositories, working on the in-memory Cake.Engine stand-in. Only the
// members the web service calls; written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Engine.Enums;
using Cake.ThesaurusLibrary.BLL;

namespace Cake.DomainReuser.BLL
{
    public class DataStore
    {
        public DataStore(CAKEEngine engine)
        {
            Engine = engine;
            Vocabulary = new Vocabulary(engine);
            Users = new UsersRepository(engine);
            Languages = new LanguagesRepository(engine);
            Semantics = new GrammaticalsRepository(engine);
            TermTags = new TermTagsRepository(engine);
            Indexer = new Cake.Indexer.Indexer(engine);
        }

        public CAKEEngine Engine { get; }

        public Vocabulary Vocabulary { get; }

        public UsersRepository Users { get; }

        public LanguagesRepository Languages { get; }

        public GrammaticalsRepository Semantics { get; }

        public GrammaticalsRepository Semantic => Semantics;

        public TermTagsRepository TermTags { get; }

        public Cake.Indexer.Indexer Indexer { get; }
    }

    /// <summary>One row of a term's relationships: the semantic, the role and the terms on the other side.</summary>
    public class RelationshipsTreeListViewItem
    {
        public SemanticItem Semantic { get; set; }

        public string Category { get; set; }

        public HashSet<Term> Terms { get; set; }
    }

    public class Vocabulary
    {
        private List<Language> languagesForTranslations = new List<Language>();

        public Vocabulary(CAKEEngine engine)
        {
            Engine = engine;
            ThesaurusRepository = new ThesaurusRepository(engine);
        }

        public CAKEEngine Engine { get; }

        public ThesaurusRepository ThesaurusRepository { get; }

        /// <summary>Terms whose name contains the text (all terms for an empty text).</summary>
        public List<Term> SearchTerms(string text)
        {
            return Engine.Terms.Values.Where(t => t.State != CAKEElementState.Deleted &&
                (string.IsNullOrEmpty(text) || t.Name?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        public List<Term> IntelliSearchTerms(string text)
        {
            return SearchTerms(text);
        }

        public List<Language> GetLanguagesForTranslations()
        {
            return languagesForTranslations.ToList();
        }

        public void SetLanguagesForTranslations(List<Language> languages)
        {
            languagesForTranslations = languages?.ToList() ?? new List<Language>();
        }

        public IEnumerable<Term> Acc_GetMetadataAndValuesToCheckFromContainer(Term container)
        {
            return Engine.SCM_GetDescendantsForTermAndRelationship_Type(container, Engine.Semantics_Acc_MetadataCatalog)?.Select(ke => ke.Term) ?? Enumerable.Empty<Term>();
        }

        /// <summary>The term's relationships grouped by semantic and by the role the other terms play.</summary>
        public List<RelationshipsTreeListViewItem> GetSortedRelationshipsByRole(Term term, bool excludeDeleted)
        {
            var rows = new List<RelationshipsTreeListViewItem>();
            foreach (var group in Engine.RSHPsOfTerm(term).Where(r => r.Semantic != Engine.Semantics_Translation)
                .Select(r => r.A.Term == term
                    ? new { r.Semantic, Role = r.Semantic.RoleA, Other = r.B.Term }
                    : new { r.Semantic, Role = r.Semantic.IsSymmetrical ? r.Semantic.RoleA : r.Semantic.RoleB, Other = r.A.Term })
                .Where(x => !excludeDeleted || x.Other.State != CAKEElementState.Deleted)
                .GroupBy(x => new { x.Semantic, x.Role }))
            {
                rows.Add(new RelationshipsTreeListViewItem { Semantic = group.Key.Semantic, Category = group.Key.Role, Terms = group.Select(x => x.Other).ToHashSet() });
            }
            return rows.OrderBy(r => r.Semantic.Name).ThenBy(r => r.Category).ToList();
        }
    }

    public class GrammaticalsRepository
    {
        public GrammaticalsRepository(CAKEEngine engine)
        {
            Engine = engine;
        }

        public CAKEEngine Engine { get; }

        public IEnumerable<SemanticItem> IntelliSearchSemantic(string text)
        {
            return Engine.Semantics.Values.Where(s => s.State != CAKEElementState.Deleted && s.Name?.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public IEnumerable<SemanticItem> GetAllRelationshipTypes()
        {
            return Engine.Semantics.Values.Where(s => s.State != CAKEElementState.Deleted && s.Type == SemanticType.Relationship).OrderBy(s => s.Name).ToList();
        }

        public bool CreateOrUpdateSemanticItemById(ref SemanticItem semantic, string propertyName, bool save, SemanticType type, string name, string comments, string parentId,
            byte defaultPonderation, int kmCode, string roleA, string roleB, string roleAbreviationA, string roleAbreviationB, bool isRotatedConcept, bool reflexiveAllowed,
            bool loopsAllowed, bool transitiveAllowed, bool isSymmetrical, object tag, object extra, ref SemanticItem outSemantic, ref string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = "The name is empty";
                return false;
            }
            var existing = Engine.SemanticItemFromName(name, true);
            if (semantic == null && existing != null)
            {
                errorMessage = "There is already a " + propertyName + " named " + name;
                return false;
            }
            if (semantic == null)
                semantic = Engine.CreateSemantic(name, type);
            semantic.Name = name;
            semantic.Description = comments;
            semantic.Parent = int.TryParse(parentId, out int parentCode) ? Engine.SemanticItemFromCode(parentCode) : null;
            semantic.DefaultPonderation = defaultPonderation;
            semantic.KmCode = kmCode;
            semantic.RoleA = roleA;
            semantic.RoleB = roleB;
            semantic.RoleAbreviationA = roleAbreviationA;
            semantic.RoleAbreviationB = roleAbreviationB;
            semantic.IsRotatedConcept = isRotatedConcept;
            semantic.ReflexiveAllowed = reflexiveAllowed;
            semantic.LoopsAllowed = loopsAllowed;
            semantic.TransitiveAllowed = transitiveAllowed;
            semantic.IsSymmetrical = isSymmetrical;
            if (save)
                semantic.Save(true);
            outSemantic = semantic;
            return true;
        }

        public bool UpdateSemanticItem_OnlyUpdateValuesNotNull_WithParentId(SemanticItem semantic, string propertyName, bool save, ref string errorMessage,
            string newName = null, string comments = null, string parentId = null, bool? loopsAllowed = null, bool? transitiveAllowed = null,
            byte? defaultPonderation = null, int? kmCode = null, string roleA = null, string roleB = null, string roleAbreviationA = null, string roleAbreviationB = null,
            bool? isRotatedConcept = null, bool? reflexiveAllowed = null, bool? isSymmetrical = null)
        {
            if (semantic == null)
            {
                errorMessage = "No " + propertyName;
                return false;
            }
            if (newName != null)
            {
                var other = Engine.SemanticItemFromName(newName, true);
                if (other != null && other != semantic)
                {
                    errorMessage = "There is already a " + propertyName + " named " + newName;
                    return false;
                }
                semantic.Name = newName;
            }
            if (comments != null) semantic.Description = comments;
            if (parentId != null) semantic.Parent = int.TryParse(parentId, out int parentCode) ? Engine.SemanticItemFromCode(parentCode) : null;
            if (loopsAllowed.HasValue) semantic.LoopsAllowed = loopsAllowed.Value;
            if (transitiveAllowed.HasValue) semantic.TransitiveAllowed = transitiveAllowed.Value;
            if (defaultPonderation.HasValue) semantic.DefaultPonderation = defaultPonderation.Value;
            if (kmCode.HasValue) semantic.KmCode = kmCode.Value;
            if (roleA != null) semantic.RoleA = roleA;
            if (roleB != null) semantic.RoleB = roleB;
            if (roleAbreviationA != null) semantic.RoleAbreviationA = roleAbreviationA;
            if (roleAbreviationB != null) semantic.RoleAbreviationB = roleAbreviationB;
            if (isRotatedConcept.HasValue) semantic.IsRotatedConcept = isRotatedConcept.Value;
            if (reflexiveAllowed.HasValue) semantic.ReflexiveAllowed = reflexiveAllowed.Value;
            if (isSymmetrical.HasValue) semantic.IsSymmetrical = isSymmetrical.Value;
            semantic.State = CAKEElementState.Modified;
            return true;
        }

        /// <summary>Deletes the semantics and their relationships; built-in ones are refused.</summary>
        public bool DeleteSemantics(List<SemanticItem> semantics, string propertyName, string propertiesName, bool save, object a, object b, object c,
            ref string errorMessage, ref bool operationCanceled, ref List<SemanticItem> deletedSemantics)
        {
            deletedSemantics = new List<SemanticItem>();
            foreach (var semantic in semantics)
            {
                if (semantic == null || semantic.InternalCode <= Engine.Semantics_NegationType.InternalCode)
                {
                    errorMessage = semantic == null ? "No " + propertyName : semantic.Name + " is built in";
                    return false;
                }
            }
            foreach (var semantic in semantics)
            {
                foreach (var rshp in Engine.RSHPs(semantic).ToList())
                    Engine.DeleteRSHP(rshp);
                semantic.State = CAKEElementState.Deleted;
                deletedSemantics.Add(semantic);
            }
            return true;
        }
    }

    public class TermTagsRepository
    {
        public TermTagsRepository(CAKEEngine engine)
        {
            Engine = engine;
        }

        public CAKEEngine Engine { get; }

        public IEnumerable<Term_Tag> IntelliSearchSemantic(string text)
        {
            return Engine.TermTags.Values.Where(t => t.Name?.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }
    }

    public class LanguagesRepository
    {
        public LanguagesRepository(CAKEEngine engine)
        {
            Engine = engine;
        }

        public CAKEEngine Engine { get; }

        public List<Language> GetRootLanguages()
        {
            return Engine.Languages.Values.Where(l => !l.IsChild && l.State != CAKEElementState.Deleted).ToList();
        }

        public List<Language> GetChildren(Language language)
        {
            return Engine.Languages.Values.Where(l => l != language && l.GenericLanguage_Simple == language).ToList();
        }

        /// <summary>A language can go when it is not the pivot and no term stands in it.</summary>
        public bool ValidateDeleting(Language language, out List<Affix> conflictingAffixes, out List<Artifact> conflictingArtifacts, out List<Pattern> conflictingPatterns,
            out List<Term> conflictingTerms, out List<Qualification> conflictingQualifications)
        {
            conflictingAffixes = new List<Affix>();
            conflictingArtifacts = new List<Artifact>();
            conflictingPatterns = new List<Pattern>();
            conflictingQualifications = new List<Qualification>();
            conflictingTerms = language == null ? new List<Term>() : language.Terms();
            return language != null && language != Engine.PivotLanguage && conflictingTerms.Count == 0;
        }

        public bool DeleteLanguage(Language language)
        {
            if (language == null || !Engine.Languages.Remove(language.JC))
                return false;
            language.State = CAKEElementState.Deleted;
            return true;
        }
    }

    public partial class UsersRepository
    {
        public UsersRepository(CAKEEngine engine)
        {
            Engine = engine;
        }

        public CAKEEngine Engine { get; }

        /// <summary>Name and login given, login not taken by another user, both passwords equal and given.</summary>
        public bool ValidateUsers(User user, string name, string login, string password, string password2, string role)
        {
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(login) || string.IsNullOrEmpty(password) || password != password2)
                return false;
            return !Engine.Users.Values.Any(u => u != user && u.State != CAKEElementState.Removed && string.Compare(u.Login, login, true) == 0);
        }

        public bool InsertUser(string name, string login, string password, string password2, Permission permission, out User user)
        {
            user = password == password2 ? Engine.CreateUser(name, login, password, permission) : null;
            return user != null;
        }

        public bool UpdateUser(User user, string name, string login, string password, string password2, Permission permission)
        {
            if (user == null || password != password2)
                return false;
            user.Name = name;
            user.Login = login;
            user.Password = password;
            user.Permission = permission;
            user.State = CAKEElementState.Modified;
            return true;
        }

        public bool DeleteUser(User user)
        {
            if (user == null || user.State == CAKEElementState.Removed)
                return false;
            user.State = CAKEElementState.Removed;
            return true;
        }

        /// <summary>No directory here: every login counts as external.</summary>
        public bool ValidateLdap(string login, out bool externalUser)
        {
            externalUser = true;
            return false;
        }
    }
}

namespace Cake.ThesaurusLibrary.BLL
{
    public partial class ThesaurusRepository
    {
        public ThesaurusRepository(CAKEEngine engine)
        {
            Engine = engine;
        }

        public CAKEEngine Engine { get; }

        /// <summary>Adds parent → child under the semantic.</summary>
        public RSHP RSHP_Add(SemanticItem semantic, string role, byte ponderation, Term parent, Term child)
        {
            if (semantic == null || parent == null || child == null || parent == child)
                return null;
            return Engine.AddRSHP(semantic, parent, child, role ?? semantic.RoleA);
        }

        /// <summary>Adds the relationship with A playing the role: the first role keeps A → B, the second turns it round.</summary>
        public RSHP RSHP_Add_TakingIntoAccountRole(SemanticItem semantic, string role, Term termA, Term termB, bool save)
        {
            bool inverse = !semantic.IsSymmetrical && string.Compare(role, semantic.RoleB, true) == 0 && string.Compare(role, semantic.RoleA, true) != 0;
            var rshp = inverse ? RSHP_Add(semantic, role, 0, termB, termA) : RSHP_Add(semantic, role, 0, termA, termB);
            if (rshp != null && save)
                rshp.Save(true);
            return rshp;
        }

        public bool RSHP_Delete(RSHP rshp, bool save, ref string errorMessage)
        {
            if (rshp == null)
            {
                errorMessage = "No relationship";
                return false;
            }
            return Engine.DeleteRSHP(rshp);
        }

        public CakeIntegerDictionary<RSHP> GetRSHPs(Term termA, Term termB, SemanticItem semantic)
        {
            var result = new CakeIntegerDictionary<RSHP>();
            foreach (var rshp in Engine.RSHPs(semantic).Where(r => r.A.Term == termA && r.B.Term == termB))
                result[rshp.InternalCode] = rshp;
            return result;
        }

        /// <summary>The synonym B becomes the main term: B takes A's relationships and A becomes B's synonym.</summary>
        public KE ReplaceSynonymWithMainTerm(Term mainTerm, Term synonym, bool save)
        {
            if (mainTerm == null || synonym == null || mainTerm == synonym)
                return null;
            var synonymy = Engine.Semantics_EquivalenceType;
            foreach (var rshp in Engine.RSHPsOfTerm(mainTerm).Where(r => r.Semantic != synonymy).ToList())
            {
                Term a = rshp.A.Term == mainTerm ? synonym : rshp.A.Term;
                Term b = rshp.B.Term == mainTerm ? synonym : rshp.B.Term;
                Engine.DeleteRSHP(rshp);
                if (a != b)
                    Engine.AddRSHP(rshp.Semantic, a, b, rshp.Role);
            }
            foreach (var rshp in Engine.RSHPs(synonymy).Where(r => r.A.Term == mainTerm || r.B.Term == mainTerm).ToList())
            {
                Term other = rshp.A.Term == mainTerm ? rshp.B.Term : rshp.A.Term;
                Engine.DeleteRSHP(rshp);
                if (other != synonym)
                    Engine.AddRSHP(synonymy, synonym, other, synonymy.RoleA);
            }
            Engine.AddRSHP(synonymy, synonym, mainTerm, synonymy.RoleA);
            synonym.IsSynonym = false;
            mainTerm.IsSynonym = true;
            return Engine.GetOrCreateKE(synonym, synonymy);
        }

        /// <summary>Every path from a root down to the KE's term.</summary>
        public List<List<KE>> GetBreadCrumb(KE ke, SemanticItem semantic)
        {
            var paths = new List<List<KE>>();
            var links = Engine.RSHPs(semantic).ToList();
            void Walk(KE node, List<KE> below, HashSet<Term> seen)
            {
                var path = new List<KE> { node };
                path.AddRange(below);
                var parents = links.Where(r => r.B.Term == node.Term && !seen.Contains(r.A.Term)).Select(r => r.A).ToList();
                if (parents.Count == 0)
                    paths.Add(path);
                foreach (var parent in parents)
                    Walk(parent, path, new HashSet<Term>(seen) { parent.Term });
            }
            if (ke != null)
                Walk(ke, new List<KE>(), new HashSet<Term> { ke.Term });
            return paths;
        }
    }
}
