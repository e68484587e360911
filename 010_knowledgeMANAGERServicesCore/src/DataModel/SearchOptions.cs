namespace knowledgeMANAGER.Services.Core.DataModel
{
    /// <summary>
    /// Filter state for a term search; each isXEnabled flag turns on the criterion beside it.
    /// </summary>
    public class SearchOptions
    {
        public string text;
        public int id; //Retrieved when you do "Refine search by id"

        public bool isTermEnabled;
        public System.Collections.Generic.KeyValuePair<string, string> termType;

        public bool isClusterEnabled;
        //TermTag
        public bool isTermTagEnabled;
        public bool isRelationshipEnabled;

        public bool isLanguageEnabled;
        /// <summary>
        /// Dynamic, so any value is accepted here; the search reads its jc member.
        /// </summary>
        public dynamic language;

        public bool isSynonymEnabled;

        public bool isCodeEnabled;

        public bool isNoteEnabled;

        public bool isTranslationEnabled;

        public bool isNonMappedPivotEnabled;

        public bool isNonMappedNationalTermsEnabled;

        //Term Source
        public bool isSourceEnabled;
        /// <summary>
        /// Belongs with isSourceEnabled.
        /// </summary>
        public string selectedSource;

        //Search Options
        public bool exactMatch;
    }
}
