using System.Collections.Generic;
using System.Linq;
using Cake.Engine;

namespace Cake.Services.Core.Kernel.BLL.Vocabulary
{
    public static class SuggestionsRepository
    {
        /// <summary>Clusters named (by name or code) in the list; null when none is asked for.</summary>
        public static List<SemanticItem> GetClusters(CAKEEngine engine, List<string> dataGroups)
        {
            if (dataGroups == null)
                return null;
            return dataGroups.Select(g => int.TryParse(g, out int code) ? engine.SemanticItemFromCode(code) : engine.SemanticItemFromName(g, true))
                .Where(s => s != null).ToList();
        }

        /// <summary>The word type named by the text (name or code), else the given default.</summary>
        public static Term_Tag GetTermTag(CAKEEngine engine, string termTag, Term_Tag defaultTag)
        {
            if (string.IsNullOrWhiteSpace(termTag))
                return defaultTag;
            if (int.TryParse(termTag, out int code) && engine.TermTags.TryGetValue(code, out Term_Tag byCode))
                return byCode;
            return engine.TermTags.Values.FirstOrDefault(t => string.Compare(t.Name, termTag, true) == 0) ?? defaultTag;
        }
    }
}
