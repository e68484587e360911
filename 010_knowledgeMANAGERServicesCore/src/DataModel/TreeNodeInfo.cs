/*
 * A data holder with public fields describing one tree node and its terms, with no behaviour or
 * validation, so callers fill and read every field directly.
 */
using Cake.Engine;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class TreeNodeInfo
    {
        public int id;
        public string name;
        public string nameFormat;
        public string description;
        public string descriptionB;
        public string termtag;
        public bool hasChildren;
        /// <summary>
        /// Null until assigned, so readers must handle a missing translations sequence.
        /// </summary>
        public IEnumerable<Term> translations;
        public bool isSynonym;
        public int languageId;
        public string language;
        public string sourceURL;
        public string source;
        public string historyNote;
        public TermStatus status;
        public int numberOfTerms;
        public string twoLetterISORegion;
        public string twoLetterLanguage;
        /// <summary>
        /// These three flags start explicitly false; the other fields take their type defaults.
        /// </summary>
        public bool hasStatements = false;
        public bool hasAttributes = false;
        public bool belongsToOrganizational = false;
    }
}
