/*
 * Builds yes/no tallies per pivot term, one for each question stored as JSON metadata on terms of
 * the given languages. Each term is mapped to its pivot term, and its metas are parsed against a
 * schema generated from MetaAsQuestion. Only questions with all four rationales filled in are
 * counted. Reports are grouped by the pivot term's NormalizedNameFormat and matched within a group
 * by question text, so translations of one pivot term share the same reports.
 */
using Cake.Engine;
using knowledgeMANAGER.Services.Core.Utils;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using static knowledgeMANAGER.Services.Core.Utils.Utils;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class MetaAsPercentageReport
    {
        /// <summary>
        /// Question text is the key used to find an existing report within a pivot term's list.
        /// </summary>
        public string Question { get; set; } = null;

        /// <summary>
        /// A language is appended once per counted answer, so it can appear more than once if its
        /// terms carry the same question twice.
        /// </summary>
        public List<Language> Yes { get; set; } = new List<Language>();
        public List<Language> No { get; set; } = new List<Language>();

        [Obsolete]
        public static Dictionary<string /*normalized name*/, List<MetaAsPercentageReport>> GenerateReportData(HashSet<Language> availableLanguages)
        {
            var result = new Dictionary<string, List<MetaAsPercentageReport>>();


            // The schema is generated once per call and reused for every parse below.
            var json = new JsonSchemaGenerator();
            var schema = json.Generate(typeof(MetaAsQuestion));

            foreach (var language in availableLanguages)
            {
                if ((language.Terms()?.Count() ?? 0) > 0)
                {
                    foreach (var term in language.Terms())
                    {
                        // A pivot-language term stands for itself, and other terms use their pivot
                        // translation. Terms with neither are skipped.
                        var pivotTerm = term.IsPivotLanguage() ? term : term.TranslationInPivot;

                        if (pivotTerm != null)
                        {
                            // The query is lazy, so the Count() check and the foreach each parse
                            // the JSON again. A meta whose JSON fails to parse becomes null and is
                            // dropped.
                            var metasLieAs = term.GetMetasOfThisTerm(true)?
                                              .Select(meta => Utils.Utils.TryParseJson<MetaAsQuestion>(meta.ValueAsString, schema, out MetaAsQuestion metaLieModel) ? metaLieModel : null)
                                              .Where(meta => meta != null)
                                              .Where(meta => !(string.IsNullOrEmpty(meta.legislativeRationale) ||
                                                               string.IsNullOrEmpty(meta.lrRangeRationale) ||
                                                               string.IsNullOrEmpty(meta.caseLawRationale) ||
                                                               string.IsNullOrEmpty(meta.doctrinalRationale)));

                            if (metasLieAs != null && metasLieAs.Count() > 0)
                            {
                                foreach (var meta in metasLieAs)
                                {
                                    MetaAsPercentageReport lieReport = null;
                                    if (result.ContainsKey(pivotTerm.NormalizedNameFormat))
                                    {
                                        // string.Compare with no options is case-sensitive, so
                                        // questions that differ only in case get separate reports.
                                        lieReport = result[pivotTerm.NormalizedNameFormat]?.Where(report => string.Compare(report.Question, meta.question) == 0)?.FirstOrDefault();
                                    }
                                    bool isNewMeta = false;

                                    if (lieReport == null)
                                    {
                                        lieReport = new MetaAsPercentageReport()
                                        {
                                            Question = meta.question
                                        };
                                        isNewMeta = true;
                                    }

                                    // Only responses 1 and 2 are counted. Any other value, such as
                                    // 0 for unanswered, adds no language, yet a new report for it
                                    // is still stored below.
                                    switch (meta.response)
                                    {
                                        case 1: // yes
                                            lieReport.Yes.Add(language);
                                            break;

                                        case 2: // no
                                            lieReport.No.Add(language);
                                            break;
                                    }

                                    // A fresh report enters the dictionary only now, after its
                                    // answer is recorded. An existing report was already updated
                                    // in place, and the pivot term's list is created on first use.
                                    if (isNewMeta)
                                    {
                                        if (!result.ContainsKey(pivotTerm.NormalizedNameFormat))
                                        {
                                            result.Add(pivotTerm.NormalizedNameFormat, new List<MetaAsPercentageReport>());
                                        }

                                        result[pivotTerm.NormalizedNameFormat].Add(lieReport);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
