/*
 * Builds per-question reports for each pivot term, gathering each language's four yes/no
 * rationales from the JSON question metadata on its terms. The traversal matches
 * MetaAsPercentageReport: terms map to their pivot term, and metas are parsed against a
 * MetaAsQuestion schema and kept only when all four rationales are non-empty. Reports are grouped
 * by the pivot term's NormalizedNameFormat and found by question text. Unlike the percentage
 * report, each counted meta yields a MetaLanguageReport holding the language, its usage notes and
 * its rationales split by answer.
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
    public class MetaAsReport
    {
        public string Question { get; set; } = null;
        /// <summary>
        /// One entry is added per counted meta, so the same language may appear several times under
        /// one question.
        /// </summary>
        public List<MetaLanguageReport> LanguageReports { get; set; } = new List<MetaLanguageReport>();

        [Obsolete]
        public static Dictionary<string /*normalized name*/, List<MetaAsReport>> GenerateReportData(HashSet<Language> availableLanguages)
        {
            var result = new Dictionary<string, List<MetaAsReport>>();


            var json = new JsonSchemaGenerator();
            // The schema is generated once and shared by every TryParseJson call in the loops.
            var schema = json.Generate(typeof(MetaAsQuestion));

            foreach (var language in availableLanguages)
            {
                // Languages whose term list is null or empty are skipped before Terms() is
                // enumerated.
                if ((language.Terms()?.Count() ?? 0) > 0)
                {
                    foreach (var term in language.Terms())
                    {
                        // Terms that are neither pivot terms nor have a pivot translation produce
                        // no report.
                        var pivotTerm = term.IsPivotLanguage() ? term : term.TranslationInPivot;

                        if (pivotTerm != null)
                        {
                            // The query is lazy, so Count() and the foreach each parse the JSON
                            // again. Failed parses become null and are filtered out.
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
                                    bool isNewMeta = false;
                                    MetaAsReport lieReport = null;

                                    if (result.ContainsKey(pivotTerm.NormalizedNameFormat))
                                    {
                                        // Matching on the question text is case-sensitive, and the
                                        // first report found wins.
                                        lieReport = result[pivotTerm.NormalizedNameFormat]?.Where(report => string.Compare(report.Question, meta.question) == 0)?.FirstOrDefault();
                                    }

                                    if (lieReport == null)
                                    {
                                        lieReport = new MetaAsReport()
                                        {
                                            Question = meta.question
                                        };
                                        isNewMeta = true;
                                    }

                                    // The question's information text becomes this language's
                                    // usage notes.
                                    var metaLanguageReport = new MetaLanguageReport()
                                    {
                                        Language = language,
                                        UsageNotes = meta.information
                                    };

                                    // Each of the four flags sends its rationale to Yes when true
                                    // and to No when false, so every language report ends with
                                    // exactly four strings. For example, legislative true and the
                                    // others false gives one Yes and three No, added in the order
                                    // legislative, case law, doctrinal, lrRange.
                                    if (meta.legislativeResponse)
                                    {
                                        metaLanguageReport.Yes.Add(meta.legislativeRationale);
                                    }
                                    else
                                    {
                                        metaLanguageReport.No.Add(meta.legislativeRationale);
                                    }

                                    if (meta.caseLawResponse)
                                    {
                                        metaLanguageReport.Yes.Add(meta.caseLawRationale);
                                    }
                                    else
                                    {
                                        metaLanguageReport.No.Add(meta.caseLawRationale);
                                    }

                                    if (meta.doctrinalResponse)
                                    {
                                        metaLanguageReport.Yes.Add(meta.doctrinalRationale);
                                    }
                                    else
                                    {
                                        metaLanguageReport.No.Add(meta.doctrinalRationale);
                                    }

                                    if (meta.lrRangeResponse)
                                    {
                                        metaLanguageReport.Yes.Add(meta.lrRangeRationale);
                                    }
                                    else
                                    {
                                        metaLanguageReport.No.Add(meta.lrRangeRationale);
                                    }

                                    // The language report is attached before the new-report check,
                                    // so an existing report simply grows in place.
                                    lieReport.LanguageReports.Add(metaLanguageReport);

                                    // A new report enters the dictionary only after it holds its
                                    // first language report. The pivot term's list is created on
                                    // first use.
                                    if (isNewMeta)
                                    {
                                        if (!result.ContainsKey(pivotTerm.NormalizedNameFormat))
                                        {
                                            result.Add(pivotTerm.NormalizedNameFormat, new List<MetaAsReport>());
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
