/*
 * Serves two HTTP GET endpoints over server logs. One returns the whole log text. The other turns
 * the CRUD log into a per-session view through a fixed chain of string filters, each splitting on
 * line breaks and rejoining with Environment.NewLine: keep the "The user … has …" sentences,
 * restrict them to languages the session user may see, optionally drop lines not later than a
 * minimum date, then optionally parse each line into structured fields with regex lookarounds.
 * Filters that need the session validate it through SessionManager. Exceptions in either endpoint
 * become a 500 response carrying the exception message.
 */
using Cake.DomainReuser.BLL;
using Cake.Engine;
using Cake.Services.Core;
using Cake.Services.Core.DataModel;
using Cake.Services.Core.Managers;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;

namespace knowledgeMANAGER.Services.Controllers
{
    /// <summary>
    /// Log service controller class
    /// </summary>
    public class LogController : Cake.Services.Core.Controllers.LogController
    {
        /// <summary>
        /// CRLF is listed before the single-character breaks so a Windows line ending splits once
        /// instead of leaving an extra empty line.
        /// </summary>
        private const string REGEX_SPLIT = "\r\n|\r|\n";
        /// <summary>
        /// Matches only the digit shape of a timestamp; parsing is left to DateTime.TryParse under
        /// the current culture, so day/month order depends on that culture.
        /// </summary>
        private const string REGEX_DATE = @"\d{2}/\d{2}/\d{4} \d{2}:\d{2}:\d{2}";
        /// <summary>
        /// Lookarounds keep only the quoted text: for "The user U has changed the term 'T' to 'S'
        /// in 'L' language." these patterns yield user U, operation changed, term T, status S and
        /// language L. The term ends at whichever of "' to" or "' in" comes first.
        /// </summary>
        private const string REGEX_TERM = @"(?<=the term ')(.+?)((?=' to)|(?=' in))";
        private const string REGEX_USER = @"(?<=The user )(.+?)(?= has)";
        private const string REGEX_OPERATION = "(?<=has )(.+?)(?= the)";
        private const string REGEX_STATUS = "(?<=to ')(.+?)(?=' in)";
        private const string REGEX_LANGUAGE = "(?<=in ')(.+?)(?=' language.)";

        #region PublicMethods

        /// <summary>
        /// Retrieves the complete server log.
        /// </summary>
        /// <returns></returns>
        [DoneAll]
        [HttpGet]
        [Route("getLog")]
        [Display(Description = "Retrieve server complete log text")]
        public ObjectResult GetLog()
        {
            ObjectResult ret;
            var errMsg = string.Empty;

            try
            {
                var log = GenericLog.GetInstance().ReadFullLog(ref errMsg);
                if (string.IsNullOrEmpty(errMsg))
                {
                    ret = StatusCode(StatusCodes.Status200OK, log);
                }
                else
                {
                    ret = StatusCode(StatusCodes.Status200OK, log);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the caller, with status 500.
                ret = StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Retrieves the operations log filtered by session user role
        /// </summary>
        /// <returns></returns>
        [DoneAll]
        [HttpGet]
        [Route("getCRUDLog")]
        [Display(Description = "Retrieve server crud log text by user role")]
        public ObjectResult GetCRUDLog(string sessionId, string[] languageIds = null, string minDate = null, bool extractMetaInformation = true, bool getOnlyLines = false)
        {
            ObjectResult ret;
            var errMsg = string.Empty;

            try
            {
                // The filters run in order, and each one re-splits the text the previous one
                // rejoined.
                var log=CRUDLogUtils.ReadCRUDLog(ref errMsg);

                if (string.IsNullOrEmpty(errMsg))
                {
                    var filterByLoginSentences = FilterLoginformation(log);
                    var filterByLanguages = FilterByLanguages(sessionId, filterByLoginSentences);
                    // A null minDate skips date filtering; an empty or unparseable value reaches
                    // FilterByDate, which then keeps every line.
                    var filterByMinDate = minDate == null ? filterByLanguages : FilterByDate(sessionId, filterByLanguages, minDate);

                    // Enum.Parse inside the extraction can throw on an unknown status, which lands
                    // in the catch below as a 500.
                    var metaInformation = extractMetaInformation ? ExtractMetaInformation(sessionId, filterByMinDate) : null;
                    var lines = Regex.Split(filterByMinDate, REGEX_SPLIT);

                    if (getOnlyLines)
                    {
                        ret = StatusCode(StatusCodes.Status200OK, String.Join("\n", lines));
                    }
                    else
                    {
                        // rowData holds the language-filtered text before the date filter, while
                        // lines and metaInformation also reflect the date filter.
                        ret = StatusCode(StatusCodes.Status200OK, new { rowData = filterByLanguages, lines, metaInformation });
                    }

                }
                else
                {
                    // When reading the CRUD log reports an error, the unfiltered read result is
                    // returned with 200 and no session check runs.
                    ret = StatusCode(StatusCodes.Status200OK, log);
                }
            }
            catch (Exception ex)
            {
                ret = StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }

            return ret;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Keeps lines whose first timestamp parses and is strictly later than minDate, so a line
        /// stamped exactly at minDate is dropped, as is any line without a timestamp.
        /// </summary>
        private static string FilterByDate(string sessionId, string log, string minDate)
        {
            DateTime minDateAsDate;

            var regexDate = new Regex(REGEX_DATE);
            var lines = Regex.Split(log, REGEX_SPLIT);

            if (!string.IsNullOrEmpty(minDate) && DateTime.TryParse(minDate, out minDateAsDate)) {

                lines = lines.Where(line =>
                {
                    string date = regexDate.Match(line).Value;
                    DateTime date2;
                    return !string.IsNullOrEmpty(date) && DateTime.TryParse(date, out date2) && DateTime.Compare(minDateAsDate, date2) < 0;
                }).ToArray();
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Builds one anonymous object per line that has an operation phrase, taking each field
        /// from the regex constants.
        /// </summary>
        private static object ExtractMetaInformation(string sessionId, string filterByLanguages)
        {
            var errMsg = string.Empty;
            DataStore dataStore = null;
            var metaInformation = new List<object>();


            // CheckRequestParameters fills dataStore; if the session is rejected, an empty list is
            // returned.
            if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errMsg, typeof(LogController)))
            {
                var lines = Regex.Split(filterByLanguages, REGEX_SPLIT);

                foreach (var line in lines)
                {
                    dynamic operation = new { };
                    dynamic term = new { };
                    dynamic user = new { };
                    dynamic lang = new { };
                    dynamic date = new { };
                    dynamic status = new { };


                    // Each field starts as the raw matched text, which is empty when absent. It is
                    // replaced by the engine object only when the lookup finds one, so the output
                    // fields mix strings and domain objects.
                    var _term = Regex.Match(line, REGEX_TERM).Value;
                    term = _term;
                    if (!string.IsNullOrEmpty(_term))
                    {
                        var t = dataStore.Engine.TermFromName(_term)?.FirstOrDefault();
                        if (t != null)
                            term = t;
                    }

                    var _user = Regex.Match(line, REGEX_USER).Value;
                    user = _user;
                    if (!string.IsNullOrEmpty(_user))
                    {
                        // The same text is tried both as a login and as a name.
                        var u = dataStore.Engine.UserFromLoginOrName(_user, _user);
                        if (u != null)
                            user = u;
                    }

                    var _lang = Regex.Match(line, REGEX_LANGUAGE).Value;
                    lang = _lang;
                    if (!string.IsNullOrEmpty(_lang))
                    {
                        var l = dataStore.Engine.LanguageFromWordLanguage(_lang, true);
                        if (l != null)
                            lang = l;
                    }

                    var _date = Regex.Match(line, REGEX_DATE).Value;
                    date = _date;
                    DateTime dateTime;
                    if (DateTime.TryParse(_date, out dateTime))
                    { 
                        // In a custom format, "/" is the culture's date separator, so the output
                        // separator follows the current culture.
                        date = dateTime.ToString("MM/dd/yyyy, HH:mm:ss");
                    }

                    // Spaces are removed so a multi-word status such as 'A B' is parsed as the
                    // enum name AB.
                    var _status = Regex.Match(line, REGEX_STATUS).Value.Replace(" ", "");
                    status = _status;
                    if (!string.IsNullOrEmpty(_status))
                    {
                        status = (TermStatus)Enum.Parse(typeof(TermStatus), _status);
                    }

                    operation = Regex.Match(line, REGEX_OPERATION).Value;
                    // Lines without an operation phrase are skipped, so the list can be shorter
                    // than the number of input lines.
                    if (!string.IsNullOrEmpty(operation))
                    {
                        metaInformation.Add(new { operation, term, status, user, date, lang });
                    }
                    

                }
            }

            return metaInformation;
        }

        /// <summary>
        /// Keeps lines containing "The user" followed later by "has", matched case-sensitively. An
        /// empty log gives an empty string because the single empty split element does not match.
        /// </summary>
        private string FilterLoginformation(string log)
        {
            var ret = string.Empty;

            var lines = Regex.Split(log, REGEX_SPLIT);

            var myRegex = new Regex("The user(?s)(.*)has(?s)(.*)");
            lines = lines.Where(l => myRegex.IsMatch(l)).ToArray();

            ret = string.Join(Environment.NewLine, lines);

            return ret;
        }

        /// <summary>
        /// Returns an empty string when the session is rejected, so GetCRUDLog then has no lines to
        /// show.
        /// </summary>
        private string FilterByLanguages(string sessionId, string log)
        {
            var lines = Regex.Split(log, REGEX_SPLIT);
            var ret = string.Empty;

            var errMsg = string.Empty;
            DataStore dataStore = null;
            var languageInfos = new List<LanguageInfo>();

            if (SessionManager.CheckRequestParameters(sessionId, ref dataStore, ref errMsg, typeof(LogController)))
            {
                ret = string.Join(Environment.NewLine, lines);
                SessionManager.GetSession(sessionId, out ServiceSession session);
                // Available languages are limited to editable ones unless CAKEEngine.IsImola is
                // set.
                bool EditablesOnly = false;
                if (!CAKEEngine.IsImola)
                    EditablesOnly = true;



                if (session.Engine.ActiveUser != null)
                {
                    var languages = session.Engine.GetLanguagesAvailableForUser(session.Engine.ActiveUser, EditablesOnly);
                    // Admins, FullPermissions users and users with no available languages see
                    // every line unchanged.
                    if (session.Engine.ActiveUser.Permission!=Permission.admin && session.Engine.ActiveUser.Permission!=Permission.FullPermissions && languages?.Count > 0)
                    {
                        languageInfos = LanguageInfo.GetLanguageInfoFromLanguageList(languages.ToList());


                        // Matching is by substring on language names. Lines naming the pivot
                        // language are kept in both branches, and with no LanguageInfo entries
                        // only those pivot lines remain.
                        lines = languageInfos != null && languageInfos.Count > 0? lines.Where(line => languageInfos.Any(lang => line.Contains(lang.Name))  || line.Contains(dataStore.Engine.PivotLanguage.Name)).ToArray() : lines.Where(line =>  line.Contains(dataStore.Engine.PivotLanguage.Name)).ToArray();
                        ret = string.Join(Environment.NewLine, lines);

                    }
                }
            }

            return ret;
        }
        #endregion
    }
}
