/*
 * Base controllers of the service. SessionController merges request arguments over the settings
 * file, opens a licensed session, registers it with SessionManager and answers with its id.
 * TermController holds static helpers that create a term, update one, or create or rename a
 * translation through its pivot-language term. They report failure through out strings instead of
 * exceptions. The translation helper goes through the two term helpers, so their name checks apply
 * to translations as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Managers;
using Cake.Services.Core.Properties;
using Microsoft.AspNetCore.Mvc;
using Privara.Licensing;

namespace Cake.Services.Core.Controllers
{
    /// <summary>Connection of clients: opens a session once the licence is granted.</summary>
    public abstract class SessionController : Controller
    {
        protected const string CONNECT = "connect";
        protected const string SET_ACTIVE_USER = "setActiveUser";
        protected const string RELOAD_ONT = "reloadOntology";
        protected const string WINDOWS_AUTH = "windowsAuthentication";

        public virtual ObjectResult Connect(string kmUser = null, string dbType = null, string dbServer = null, string dbName = null, string dbUser = null, string dbPassword = null,
           bool? userWindowsAuthentication = null,
           long? timeOutSeconds = 600, int? languageJC = null,
           byte? indexerMode = null, byte? retrievalMode = null,
           int? baseEngineRefreshTimeout = 10, string baselineName = null, string id = null)
        {
            // Each argument left null falls back to the settings file, while the pivot language
            // fields always come from it; because timeOutSeconds defaults to 600, the settings
            // timeout applies only when null is passed explicitly.
            var settings = CakeServicesSettings.Instance.cake_properties;
            var properties = new CakeServicesSettings.CakeProperties
            {
                dbType = dbType ?? settings.dbType,
                dbServer = dbServer ?? settings.dbServer,
                dbName = dbName ?? settings.dbName,
                dbUser = dbUser ?? settings.dbUser,
                dbPassword = dbPassword ?? settings.dbPassword,
                useWindowsAuthentication = userWindowsAuthentication ?? settings.useWindowsAuthentication,
                baselineName = baselineName ?? settings.baselineName,
                pivotLanguage = settings.pivotLanguage,
                pivotLanguageTwoLetters = settings.pivotLanguageTwoLetters,
                sessionTimeOutSeconds = (int)(timeOutSeconds ?? settings.sessionTimeOutSeconds)
            };
            // Every call builds its own session with a new id and a new FeatureManager.
            var session = new ServiceSession(properties, FeatureManager.CreateNew());
            int errorNum = 0;
            string errorMsg = string.Empty;
            // Connect sets errorNum to 403 when unlicensed or 500 when the engine fails to open; a
            // zero left untouched is turned into 500.
            if (!session.Connect(properties.baselineName, ref errorNum, ref errorMsg))
                return StatusCode(errorNum != 0 ? errorNum : 500, errorMsg);

            session.UserName = kmUser;
            // The session is registered before the active user is set, because
            // SetActiveUserForKMSession looks it up by id; if no engine user matches, UserName
            // keeps kmUser and the engine's active user is left as it was.
            SessionManager.AddSession(session);
            if (!string.IsNullOrEmpty(kmUser))
                SessionManager.SetActiveUserForKMSession(session.SessionId, kmUser);
            // The body carries sessionId, user and id, the last echoed unchanged from the request.
            return StatusCode(200, new { sessionId = session.SessionId, user = session.UserName, id });
        }
    }

    /// <summary>Lists the endpoints the service offers.</summary>
    public abstract class EndpointController : Controller
    {
        [HttpGet, Route("endpoints")]
        public abstract ObjectResult Endpoints();
    }

    /// <summary>Base of the log services.</summary>
    public abstract class LogController : Controller
    {
    }

    /// <summary>Creation and update of terms shared by the term services.</summary>
    public abstract class TermController : Controller
    {
        /// <summary>
        /// Used by both term helpers: a null kind or null clusters keeps the term's current values,
        /// but the four texts are always overwritten, so null texts clear them.
        /// </summary>
        private static void SetTexts(Term term, Term_Tag kind, List<SemanticItem> clusters, string scopeNote, string scopeNoteB, string sources, string historyNote)
        {
            if (kind != null)
                term.Kind = kind;
            if (clusters != null)
            {
                term.Clusters.Clear();
                term.Clusters.AddRange(clusters);
            }
            term.ScopeNote = scopeNote;
            term.ScopeNoteB = scopeNoteB;
            term.Sources = sources;
            term.HistoryNote = historyNote;
        }

        /// <summary>A new term in the language; its name must not stand yet in that language.</summary>
        public static bool CreateOrUpdateTerm(Vocabulary vocabulary, string name, Term_Tag kind, List<SemanticItem> clusters, Language language,
            string scopeNote, string scopeNoteB, string sources, string historyNote, out string id, out Term term)
        {
            // On failure id carries the error message instead of an identifier.
            term = null;
            if (string.IsNullOrWhiteSpace(name))
            {
                id = Resource.ErrorEmptyName;
                return false;
            }
            // A term with the same name in another language, or one whose state is Deleted, does
            // not block creation.
            if (vocabulary.Engine.TermFromName(name).Any(t => t.Language == language && t.State != Cake.Engine.Enums.CAKEElementState.Deleted))
            {
                id = string.Format(Resource.ErrorTermExists, name);
                return false;
            }
            term = vocabulary.Engine.CreateTerm(name.Trim(), language, kind);
            SetTexts(term, kind, clusters, scopeNote, scopeNoteB, sources, historyNote);
            term.Save(true);
            // On success id is the new term's internal code as text.
            id = term.InternalCode.ToString();
            return true;
        }

        /// <summary>Updates the name and texts of a term; another term of its language must not hold the name.</summary>
        public static bool CreateOrUpdateTerm(Term term, Vocabulary vocabulary, string name, Term_Tag kind, List<SemanticItem> clusters, string scopeNote, string scopeNoteB,
            string freeText, string freeTextB, string sources, string historyNote, out string errorMessage, out Term updatedTerm)
        {
            // The term passed in is changed in place and handed back; both failures return before
            // anything on it is touched.
            updatedTerm = term;
            errorMessage = null;
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = Resource.ErrorEmptyName;
                return false;
            }
            // The term itself is excluded from the check, so keeping its own name passes.
            if (vocabulary.Engine.TermFromName(name).Any(t => t != term && t.Language == term.Language && t.State != Cake.Engine.Enums.CAKEElementState.Deleted))
            {
                errorMessage = string.Format(Resource.ErrorTermExists, name);
                return false;
            }
            term.Name = name.Trim();
            SetTexts(term, kind, clusters, scopeNote, scopeNoteB, sources, historyNote);
            term.FreeText = freeText;
            term.FreeTextB = freeTextB;
            // The state is set to Modified before saving, and the outcome of Save is the method's
            // result.
            term.State = Cake.Engine.Enums.CAKEElementState.Modified;
            return term.Save(true);
        }

        /// <summary>Creates the translation of a pivot term in the language, or renames the one it has.</summary>
        public static bool CreateOrUpdateTermTranslation(Term original, Language language, DataStore dataStore, string name, string scopeNote, string scopeNoteB,
            string sources, string historyNote, out string errorMessage, out Term translation)
        {
            translation = null;
            errorMessage = null;
            CAKEEngine engine = dataStore.Engine;
            // Translations hang off the pivot term, so a term in another language is first mapped
            // to its pivot translation.
            Term pivot = original.IsPivotLanguage() ? original : original.TranslationInPivot;
            // No pivot term, or a target language that is the pivot language itself, both fail
            // with ErrorNoPivotTerm.
            if (pivot == null || language == engine.PivotLanguage)
            {
                errorMessage = string.Format(Resource.ErrorNoPivotTerm, original.Name);
                return false;
            }
            translation = pivot.GetTranslationTerm(language);
            if (translation != null)
                return CreateOrUpdateTerm(translation, dataStore.Vocabulary, name, null, null, scopeNote, scopeNoteB, translation.FreeText, translation.FreeTextB, sources, historyNote, out errorMessage, out translation);
            // A new translation takes the pivot term's kind and no clusters.
            if (!CreateOrUpdateTerm(dataStore.Vocabulary, name, pivot.Kind, null, language, scopeNote, scopeNoteB, sources, historyNote, out errorMessage, out translation))
                return false;
            // The status is set only after creation succeeds, and the result of linking pivot and
            // translation is returned.
            translation.Status = TermStatus.Translated;
            return engine.SetTranslation(pivot, translation);
        }
    }
}
