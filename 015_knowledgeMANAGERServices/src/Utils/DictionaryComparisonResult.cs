/*
 * Holds the outcome of comparing two sets of questions, grouped as not answered, removed, edited
 * and answered. Each set starts empty and is never null unless a caller assigns null, and
 * duplicates collapse according to MetaAsQuestion's equality.
 */
using knowledgeMANAGER.Services.Core.DataModel;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Utils
{
    public class DictionaryComparisonResult
    {
        public HashSet<MetaAsQuestion> NotAnswered { get; set; } = new HashSet<MetaAsQuestion>();
        public HashSet<MetaAsQuestion> Removed { get; set; } = new HashSet<MetaAsQuestion>();
        public HashSet<MetaAsQuestion> Edited { get; set; } = new HashSet<MetaAsQuestion>();
        public HashSet<MetaAsQuestion> Answered { get; set; } = new HashSet<MetaAsQuestion>();
    }

}
