/*
 * Two result holders sort MetaAsAttribute or MetaAsQuestion items into four sets: not answered,
 * removed, edited and answered. Each set starts empty, so callers can add to it without a null
 * check.
 */
using knowledgeMANAGER.Services.Core.DataModel;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.Utils
{
    /// <summary>
    /// Holds the attribute items of one term.
    /// </summary>
    public class DictionaryComparationResultAttributesForTerm
    {
       public HashSet<MetaAsAttribute> NotAnswered { get; set; } = new HashSet<MetaAsAttribute>();

        public HashSet<MetaAsAttribute> Removed { get; set; } = new HashSet<MetaAsAttribute>();

        public HashSet<MetaAsAttribute> Edited { get; set; } = new HashSet<MetaAsAttribute>();

        public HashSet<MetaAsAttribute> Answered { get; set; } = new HashSet<MetaAsAttribute>();


    }

    public class DictionaryComparisonMetaAsQuestionResult
    {
        /// <summary>
        /// As a HashSet, an item equal to one already held is not added again.
        /// </summary>
        public HashSet<MetaAsQuestion> NotAnswered { get; set; } = new HashSet<MetaAsQuestion>();

        public HashSet<MetaAsQuestion> Removed { get; set; } = new HashSet<MetaAsQuestion>();

        public HashSet<MetaAsQuestion> Edited { get; set; } = new HashSet<MetaAsQuestion>();

        public HashSet<MetaAsQuestion> Answered { get; set; } = new HashSet<MetaAsQuestion>();

    }
}
