// Stand-in for the CAKE engine (assembly Cake.Engine), the look-ups knowledgeMANAGER's exports
// call: the roots of a relationship type and semantics by code or by name and type. Written from
// the callers.
using System.Collections.Generic;
using System.Linq;
using Cake.Engine.Enums;

namespace Cake.Engine
{
    public partial class CAKEEngine
    {
        /// <summary>The terms with children and no parent in the semantic's hierarchy.</summary>
        public HashSet<Term> SCM_RootTermsForRelationship_Type(SemanticItem semantic)
        {
            return RSHPs(semantic).Select(r => r.A.Term).Where(t => t.State != CAKEElementState.Deleted && IsRootIn(t, semantic)).ToHashSet();
        }

        public SemanticItem SemanticItemFromCode(int code, bool load)
        {
            return SemanticItemFromCode(code);
        }

        public SemanticItem SemanticItemFromNameAndType(string name, SemanticType type, bool ignoreCase)
        {
            return Semantics.Values.FirstOrDefault(s => s.State != CAKEElementState.Deleted && s.Type == type && string.Compare(s.Name, name, ignoreCase) == 0);
        }

        /// <summary>The in-memory engine looks translations up directly: there is nothing to cache.</summary>
        public void CreateTranslationCacheWithThisLanguages(List<Language> languages, bool load)
        {
            CreateTranslationCacheWithThisLanguages(languages);
        }
    }
}
