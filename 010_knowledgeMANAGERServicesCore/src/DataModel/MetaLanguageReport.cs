/*
 * Holds one language's usage notes and its rationales split into Yes and No lists. Both lists
 * start empty, so callers can add to them directly.
 */
using Cake.Engine;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class MetaLanguageReport
    {
        public Language Language { get; set; }
        public List<string> Yes { get; set; } = new List<string>();
        public List<string> No { get; set; } = new List<string>();
        public string UsageNotes { get; set; }
    }
}
