// Stand-in for the CAKE engine (assembly Cake.Engine): an in-memory ontology of terms,
// languages, semantics, relationships and users, computing every query from what it holds.
// Only the members the web service calls; written from the callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Cake.Engine.Enums;

namespace Cake.Engine
{
    public partial class CAKEEngine
    {
        /// <summary>The pivot language's code, which the callers know; the other codes come after it.</summary>
        public const int PivotLanguageJC = 99;

        private int lastCode = PivotLanguageJC;
        private readonly List<RSHP> rshps = new List<RSHP>();
        private readonly Dictionary<Tuple<Term, SemanticItem>, KE> kes = new Dictionary<Tuple<Term, SemanticItem>, KE>();

        public static bool IsZaldatix { get; set; }

        public static bool IsRalsaren { get; set; }

        public static bool IsImola { get; set; }

        public static string LicenseKey { get; private set; }

        public static string Version { get; private set; }

        public static void SetGlobalLicenseInfo(string licenseKey, string version)
        {
            LicenseKey = licenseKey;
            Version = version;
        }

        public CakeIntegerDictionary<Term> Terms { get; } = new CakeIntegerDictionary<Term>();

        public CakeIntegerDictionary<Language> Languages { get; } = new CakeIntegerDictionary<Language>();

        public CakeIntegerDictionary<SemanticItem> Semantics { get; } = new CakeIntegerDictionary<SemanticItem>();

        public CakeIntegerDictionary<User> Users { get; } = new CakeIntegerDictionary<User>();

        public CakeIntegerDictionary<Term_Tag> TermTags { get; } = new CakeIntegerDictionary<Term_Tag>();

        public CakeIntegerDictionary<ArtifactType> ArtifactTypes { get; } = new CakeIntegerDictionary<ArtifactType>();

        public CakeIntegerDictionary<Artifact> Artifacts { get; } = new CakeIntegerDictionary<Artifact>();

        public CakeIntegerDictionary<Suggestion> Suggestions { get; } = new CakeIntegerDictionary<Suggestion>();

        public Language PivotLanguage { get; set; }

        public Language WorkingLanguage { get; set; }

        public User ActiveUser { get; set; }

        public string ActiveADUser { get; private set; }

        public string LoadedBaseline { get; set; }

        public bool CM_IsInBaselineMode => !string.IsNullOrEmpty(LoadedBaseline);

        public Artifact DomainArtifact { get; }

        public BuiltInRules BuiltInRules { get; } = new BuiltInRules();

        public SemanticItem Semantics_AntonymType { get; }
        public SemanticItem Semantics_AssociationType { get; }
        public SemanticItem Semantics_Acc_MetadataCatalog { get; }
        public SemanticItem Semantics_Dependency { get; }
        public SemanticItem Semantics_GeneralizationSpecialization { get; }
        public SemanticItem Semantics_Hierarchy => Semantics_GeneralizationSpecialization;
        public SemanticItem Semantics_Acc_MetadataInstances { get; }
        public SemanticItem Semantics_EquivalenceType { get; }
        public SemanticItem Semantics_Thesaurus { get; }
        public SemanticItem Semantics_Composition { get; }
        public SemanticItem Semantics_Translation { get; }
        public SemanticItem Semantics_NegationType { get; }

        public Term_Tag NounType { get; }
        public Term_Tag Unclassified_NounType { get; }
        public Term_Tag StopWordType { get; }

        /// <summary>A new engine holds the built-in semantics and word types and the pivot language.</summary>
        public CAKEEngine(string pivotLanguage = "English", string pivotTwoLetters = "GB")
        {
            DomainArtifact = new Artifact { Name = "Domain", Engine = this, InternalCode = NextCode() };
            PivotLanguage = WorkingLanguage = AddLanguage(pivotLanguage, pivotTwoLetters);
            Languages.Remove(PivotLanguage.JC);
            PivotLanguage.JC = PivotLanguageJC;
            Languages[PivotLanguageJC] = PivotLanguage;
            Semantics_AntonymType = AddSemantic("antonymy", "opposite of", "opposite of");
            Semantics_AssociationType = AddSemantic("association", "associated to", "associated to");
            Semantics_Acc_MetadataCatalog = AddSemantic("metadata", "contains", "is contained by");
            Semantics_Dependency = AddSemantic("dependency", "depends on", "is required by");
            Semantics_GeneralizationSpecialization = AddSemantic("Organizational", "is parent of", "is child of");
            Semantics_Acc_MetadataInstances = AddSemantic("instances", "has instance", "is instance of");
            Semantics_EquivalenceType = AddSemantic("Synonymy", "synonym of", "synonym of");
            Semantics_Thesaurus = AddSemantic("thesaurus", "broader", "narrower");
            Semantics_Composition = AddSemantic("pbs", "is composed of", "is part of");
            Semantics_Translation = AddSemantic("translation", "translated as", "translation of");
            Semantics_NegationType = AddSemantic("negation", "negates", "negated by");
            Semantics_AntonymType.IsSymmetrical = Semantics_AssociationType.IsSymmetrical = Semantics_EquivalenceType.IsSymmetrical = true;
            NounType = AddTermTag("Noun");
            Unclassified_NounType = AddTermTag("Unclassified");
            StopWordType = AddTermTag("StopWord");
        }

        public int NextCode()
        {
            return Interlocked.Increment(ref lastCode);
        }

        public string GetVersion()
        {
            return Version ?? typeof(CAKEEngine).Assembly.GetName().Version.ToString();
        }

        private SemanticItem AddSemantic(string name, string roleA, string roleB)
        {
            var semantic = new SemanticItem { Name = name, RoleA = roleA, RoleB = roleB, Type = SemanticType.Relationship, Language = PivotLanguage, Engine = this, InternalCode = NextCode(), State = CAKEElementState.Saved };
            Semantics[semantic.InternalCode] = semantic;
            return semantic;
        }

        private Term_Tag AddTermTag(string name)
        {
            var tag = new Term_Tag { Name = name, Description = name, Engine = this, InternalCode = NextCode(), State = CAKEElementState.Saved };
            TermTags[tag.InternalCode] = tag;
            return tag;
        }

        /// <summary>A new language; its two-letter code is the ISO code of the language of that name (the region's, lowered, when none has it).</summary>
        public Language AddLanguage(string wordLanguage, string twoLetterRegion)
        {
            string twoLetterLanguage = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => string.Compare(c.EnglishName, wordLanguage, true) == 0)?.TwoLetterISOLanguageName;
            var language = new Language { WordLanguage = wordLanguage, TwoLetterISORegion = twoLetterRegion, TwoLetterLanguage = twoLetterLanguage ?? twoLetterRegion?.ToLowerInvariant(), Engine = this, InternalCode = NextCode(), State = CAKEElementState.New };
            Languages[language.JC] = language;
            return language;
        }

        public Term CreateTerm(string name, Language language, Term_Tag kind)
        {
            var term = new Term { Name = name, Language = language ?? PivotLanguage, Kind = kind ?? NounType, Engine = this, InternalCode = NextCode(), State = CAKEElementState.New, Status = TermStatus.Draft };
            Terms[term.InternalCode] = term;
            return term;
        }

        public SemanticItem CreateSemantic(string name, SemanticType type)
        {
            var semantic = new SemanticItem { Name = name, Type = type, Language = PivotLanguage, Engine = this, InternalCode = NextCode(), State = CAKEElementState.New };
            Semantics[semantic.InternalCode] = semantic;
            return semantic;
        }

        public User CreateUser(string name, string login, string password, Permission permission)
        {
            var user = new User { Name = name, Login = login, Password = password, Permission = permission, Engine = this, InternalCode = NextCode(), State = CAKEElementState.New };
            Users[user.InternalCode] = user;
            return user;
        }

        /// <summary>Links a term of another language as the translation of a pivot term.</summary>
        public bool SetTranslation(Term pivotTerm, Term translation)
        {
            if (pivotTerm == null || translation == null || !pivotTerm.IsPivotLanguage() || translation.Language == PivotLanguage)
                return false;
            pivotTerm.Translations[translation.Language] = translation;
            translation.TranslationInPivot = pivotTerm;
            return true;
        }

        public bool RemoveTranslationOfTermInLanguage(Term term, Language language)
        {
            Term pivot = term?.IsPivotLanguage() == true ? term : term?.TranslationInPivot;
            if (pivot == null || language == null || !pivot.Translations.TryGetValue(language, out Term translation))
                return false;
            pivot.Translations.Remove(language);
            translation.TranslationInPivot = null;
            return true;
        }

        public void CreateTranslationCacheWithThisLanguages(List<Language> languages)
        {
        }

        public void ClearTranslationCache()
        {
        }

        public bool Save()
        {
            foreach (var element in Terms.Values.Cast<CMElement>().Concat(Languages.Values).Concat(Semantics.Values).Concat(Users.Values))
                element.Save(true);
            return DomainArtifact.SaveIncremental();
        }

        public void SetActiveADUser(string login, string name)
        {
            ActiveADUser = login;
            ActiveUser = UserFromLoginOrName(login, name);
        }

        #region Artifacts

        public ArtifactType ArtifactTypeFromName(string name, bool ignoreCase)
        {
            return ArtifactTypes.Values.FirstOrDefault(t => string.Compare(t.Name, name, ignoreCase) == 0);
        }

        public ArtifactType GetOrCreateAnArtifactType(int jc, string name)
        {
            if (!ArtifactTypes.TryGetValue(jc, out ArtifactType type))
            {
                type = new ArtifactType { Engine = this, JC = jc, Name = name };
                type.Save(false);
            }
            return type;
        }

        /// <summary>Loads the artifacts of the type from the database: the in-memory engine holds them all already.</summary>
        public void LoadArtifacts(ArtifactType artifactType, bool withMetas, bool withRSHPs, bool reload)
        {
        }

        /// <summary>The artifact of the code; the in-memory engine has no database to load a missing one from (null).</summary>
        public Artifact GetOrLoadArtifact(int code, string name, bool withMetas, bool withRSHPs)
        {
            Artifacts.TryGetValue(code, out Artifact artifact);
            return artifact;
        }

        /// <summary>The artifact holding the translations into the language (made on first use).</summary>
        public Artifact GetOrCreateCreateLanguageContentArtifact(Language language)
        {
            if (language == null)
                return null;
            ArtifactType type = ArtifactTypeFromName("LanguageContent", false) ?? new ArtifactType(this, "LanguageContent");
            type.Save(false);
            Artifact artifact = Artifacts.Values.FirstOrDefault(a => a.ArtifactType == type && a.Language == language);
            if (artifact == null)
            {
                artifact = new Artifact(this, language.WordLanguage, type, null, null, language);
                artifact.Save(false);
            }
            artifact.RSHPs.Clear();
            artifact.RSHPs.AddRange(Terms.Values.Where(t => t.Language == language && t.TranslationInPivot != null)
                .Select(t => new RSHP { Semantic = Semantics_Translation, A = GetOrCreateKE(t.TranslationInPivot, Semantics_Translation), B = GetOrCreateKE(t, Semantics_Translation), Engine = this }));
            return artifact;
        }

        /// <summary>Closes the engine's database connection: the in-memory engine holds none, its data stays.</summary>
        public void Dispose(bool disposing)
        {
        }

        #endregion

        #region Baselines

        private readonly CakeIntegerDictionary<Cake.DomainReuser.BLL.Ontology_Baseline> baselines = new CakeIntegerDictionary<Cake.DomainReuser.BLL.Ontology_Baseline>();

        /// <summary>A baseline: the terms as they stand now, kept under a new code.</summary>
        public bool CM_CreateBaseline(string name, string comments, bool isMajor, bool forceNewLightBaseline, string createdBy, bool metrics,
            ref System.Diagnostics.Stopwatch swHelpMethods, ref System.Diagnostics.Stopwatch swMethods, ref int principalOwlBaselineId, ref string errorMessage, ref Cake.DomainReuser.BLL.Ontology_Baseline baseline)
        {
            if (baselines.Values.Any(b => string.Compare(b.BaselineName, name, true) == 0))
            {
                errorMessage = "There is already a baseline named " + name;
                return false;
            }
            swMethods.Start();
            baseline = new Cake.DomainReuser.BLL.Ontology_Baseline
            {
                BaselineName = name, Comments = comments, IsMajor = isMajor, CreatedBy = createdBy, CreationDate = DateTime.Now,
                Engine = this, InternalCode = NextCode(), State = CAKEElementState.Saved,
                Elements = Terms.Values.Where(t => t.State != CAKEElementState.Deleted).Select(CMElementSnapshot.Of).ToList()
            };
            baselines[baseline.InternalCode] = baseline;
            swMethods.Stop();
            return true;
        }

        public Cake.DomainReuser.BLL.Ontology_Baseline BaselineFromCode(int code)
        {
            baselines.TryGetValue(code, out var baseline);
            return baseline;
        }

        /// <summary>
        /// The terms added, removed and changed since the baseline. The in-memory engine keeps a
        /// baseline as a copy of its terms, not as an engine: baselineEngine stays as given.
        /// </summary>
        public bool CM_Diff(int baselineCode, ref ChangesOnCMElements differences, ref CAKEEngine baselineEngine, ref string errorMessage)
        {
            var baseline = BaselineFromCode(baselineCode);
            if (baseline == null)
            {
                errorMessage = "No baseline with code " + baselineCode;
                return false;
            }
            var then = baseline.Elements.ToDictionary(e => e.InternalCode);
            var now = Terms.Values.Where(t => t.State != CAKEElementState.Deleted).Select(CMElementSnapshot.Of).ToDictionary(e => e.InternalCode);
            differences = new ChangesOnCMElements
            {
                Added = now.Values.Where(e => !then.ContainsKey(e.InternalCode)).ToList(),
                Removed = then.Values.Where(e => !now.ContainsKey(e.InternalCode)).ToList(),
                Modified = now.Values.Where(e => then.TryGetValue(e.InternalCode, out var old) && !old.Equals(e)).ToList()
            };
            return true;
        }

        #endregion

        #region Look-ups

        public Language LanguageFromJC(int jc)
        {
            Languages.TryGetValue(jc, out Language language);
            return language;
        }

        public bool LanguageFromJC(int jc, out Language language)
        {
            language = LanguageFromJC(jc);
            return language != null;
        }

        public Language LanguageFromCode(int code)
        {
            return LanguageFromJC(code);
        }

        public Language LanguageFromWordLanguage(string wordLanguage, bool ignoreCase)
        {
            return Languages.Values.FirstOrDefault(l => string.Compare(l.WordLanguage, wordLanguage, ignoreCase) == 0);
        }

        public Term TermFromCode(int code)
        {
            Terms.TryGetValue(code, out Term term);
            return term;
        }

        public IEnumerable<Term> TermFromName(string name)
        {
            return Terms.Values.Where(t => string.Compare(t.Name, name, true) == 0).ToList();
        }

        public User UserFromCode(int code)
        {
            Users.TryGetValue(code, out User user);
            return user;
        }

        public User UserFromLoginOrName(string loginOrName)
        {
            return UserFromLoginOrName(loginOrName, loginOrName);
        }

        public User UserFromLoginOrName(string login, string name)
        {
            return Users.Values.FirstOrDefault(u => u.State != CAKEElementState.Removed && (string.Compare(u.Login, login, true) == 0 || string.Compare(u.Name, name, true) == 0));
        }

        public SemanticItem SemanticItemFromName(string name)
        {
            return SemanticItemFromName(name, true);
        }

        public SemanticItem SemanticItemFromName(string name, bool ignoreCase)
        {
            return Semantics.Values.FirstOrDefault(s => s.State != CAKEElementState.Deleted && string.Compare(s.Name, name, ignoreCase) == 0);
        }

        public SemanticItem SemanticItemFromCode(int code)
        {
            Semantics.TryGetValue(code, out SemanticItem semantic);
            return semantic;
        }

        public Term_Tag Term_TagFromCode(int code)
        {
            TermTags.TryGetValue(code, out Term_Tag tag);
            return tag;
        }

        public Term_Tag Term_TagFromCode(int code, bool load)
        {
            return Term_TagFromCode(code);
        }

        public HashSet<Language> GetLanguagesAvailableForUser(User user, bool editablesOnly)
        {
            if (user == null)
                return new HashSet<Language>();
            if (user.Permission == Permission.admin || user.Permission == Permission.FullPermissions)
                return Languages.Values.ToHashSet();
            return user.Languages.ToHashSet();
        }

        public Dictionary<User, HashSet<Language>> GetAllUser2Languages()
        {
            return Users.Values.Where(u => u.State != CAKEElementState.Removed).ToDictionary(u => u, u => GetLanguagesAvailableForUser(u, false));
        }

        #endregion

        #region Relationships

        public KE GetOrCreateKE(Term term, SemanticItem semantic)
        {
            var key = Tuple.Create(term, semantic);
            if (!kes.TryGetValue(key, out KE ke))
                kes[key] = ke = new KE { Term = term, Semantic = semantic, InternalCode = NextCode() };
            return ke;
        }

        public RSHP AddRSHP(SemanticItem semantic, Term termA, Term termB, string role)
        {
            var rshp = RSHPs(semantic).FirstOrDefault(r => r.A.Term == termA && r.B.Term == termB);
            if (rshp == null)
            {
                rshp = new RSHP { Semantic = semantic, A = GetOrCreateKE(termA, semantic), B = GetOrCreateKE(termB, semantic), Role = role, Engine = this, InternalCode = NextCode(), State = CAKEElementState.New };
                rshps.Add(rshp);
            }
            return rshp;
        }

        public bool DeleteRSHP(RSHP rshp)
        {
            rshp.State = CAKEElementState.Deleted;
            return rshps.Remove(rshp);
        }

        public IEnumerable<RSHP> RSHPs(SemanticItem semantic)
        {
            return rshps.Where(r => r.Semantic == semantic && r.State != CAKEElementState.Deleted).ToList();
        }

        public int TotalNumOfRSHPsInEngine()
        {
            return rshps.Count(r => r.State != CAKEElementState.Deleted);
        }

        public IEnumerable<RSHP> RSHPsOfTerm(Term term)
        {
            return rshps.Where(r => r.State != CAKEElementState.Deleted && (r.A.Term == term || r.B.Term == term)).ToList();
        }

        internal bool IsRootIn(Term term, SemanticItem semantic)
        {
            var links = RSHPs(semantic);
            return links.Any(r => r.A.Term == term) && !links.Any(r => r.B.Term == term);
        }

        public IEnumerable<Term> SCM_GetAllTermsForRelationship_Type(SemanticItem semantic)
        {
            return RSHPs(semantic).SelectMany(r => new[] { r.A.Term, r.B.Term }).Where(t => t.State != CAKEElementState.Deleted).Distinct().ToList();
        }

        /// <summary>The KEs one level under the term, or null when it has none.</summary>
        public HashSet<KE> SCM_GetDescendantsForTermAndRelationship_Type(Term term, SemanticItem semantic)
        {
            var children = RSHPs(semantic).Where(r => r.A.Term == term).Select(r => r.B).ToHashSet();
            return children.Count > 0 ? children : null;
        }

        /// <summary>The KEs above the term, from the root down to its parent (first parent when several).</summary>
        public List<KE> SCM_GetAscendantsForTermAndRelationshipType(Term term, SemanticItem semantic)
        {
            var path = new List<KE>();
            var links = RSHPs(semantic);
            var seen = new HashSet<Term> { term };
            var parent = links.FirstOrDefault(r => r.B.Term == term)?.A;
            while (parent != null && seen.Add(parent.Term))
            {
                path.Insert(0, parent);
                parent = links.FirstOrDefault(r => r.B.Term == parent.Term)?.A;
            }
            return path.Count > 0 ? path : null;
        }

        public List<KE> SCM_GetAllAscendantsForTermAndRelationshipType(Term term, SemanticItem semantic)
        {
            return SCM_GetAscendantsForTermAndRelationshipType(term, semantic);
        }

        public IEnumerable<KE> SCM_GetKEsForATermInRSHPType(Term term, SemanticItem semantic, out KE termKE)
        {
            var links = RSHPs(semantic).Where(r => r.A.Term == term || r.B.Term == term).ToList();
            termKE = links.Count > 0 ? GetOrCreateKE(term, semantic) : null;
            return links.Select(r => r.A.Term == term ? r.A : r.B).Distinct().ToList();
        }

        #endregion
    }

    /// <summary>The engine's log: entries appended to a text file beside the program.</summary>
    public class GenericLog
    {
        private static readonly GenericLog instance = new GenericLog();
        private static readonly object fileLock = new object();

        public static string LogFilePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "CakeLog.txt");

        public static GenericLog GetInstance()
        {
            return instance;
        }

        public void WriteEntry(string entry)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, entry + Environment.NewLine);
            }
        }

        public void WriteException(Exception exception)
        {
            WriteEntry(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " ERROR " + exception);
        }

        public string ReadFullLog(ref string errorMessage)
        {
            lock (fileLock)
            {
                if (File.Exists(LogFilePath))
                    return File.ReadAllText(LogFilePath);
            }
            errorMessage = "Log file not found.";
            return string.Empty;
        }
    }
}
