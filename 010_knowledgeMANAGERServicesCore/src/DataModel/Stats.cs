/*
 * Holds counters about terms, translations, clusters, languages, relationships, synonyms,
 * questions, factsheets, suggestions and review states. It also holds per-language translation
 * counts and per-source term counts. All members are plain settable values with no logic, and the
 * integers start at zero.
 */
using Cake.Engine;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class Stats
    {
        public int NumberOfTerms { get; set; }
        public int NumberOfOrganizationalTerms { get; set; }
        public int NumberOfOrganizationalTermsTranslations { get; set; }

        public int NumberOfTermsWithCluster { get; set; }
        public int NumberOfClusters { get; set; }
        public int NumberOfLanguages { get; set; }
        public int NumberOfActiveLanguages { get; set; }

        public int NumberOfRelationships { get; set; }
        public int NumberOfTermsWithRelationships { get; set; }

        public int NumberOfSynonyms { get; set; }

        public int NumberOfQuestions { get; set; }
        public int NumberOfAnswers { get; set; }
        public int NumberOfFactsheets { get; set; }
        public int NumberOfFilledFactsheets { get; set; }
        public Language Language { get; set; }//This field can be null

        public int NumberOfPivotTemrs { get; set; }

        public int NumberOfAcceptedSuggestions { get; set; }

        public int NumberOfRejectedSuggestions { get; set; }

        public int NumberOfPendingSuggestions { get; set; }

        public int NumberOfInReviewTerms { get; set; }

        public int NumberOfVerifiedTerms { get; set; }

        public int NumberOfRejectedTerms { get; set; }

        /// <summary>
        /// Both dictionaries start empty rather than null, so callers can add entries without
        /// creating them first. Keying by Language relies on that type's equality and hashing.
        /// </summary>
        public Dictionary<Language, int> NumberOfTranslations { get; set; } = new Dictionary<Language, int>();

        public Dictionary<string, int> NumberOfTermBySource { get; set; } = new Dictionary<string, int>();
    }
}
