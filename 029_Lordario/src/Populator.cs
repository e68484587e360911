using System.Collections.Generic;

namespace Lordario.CNL
{
    /// <summary>Looks up names of the given "kind:form"s that start with str.</summary>
    public interface Populator
    {
        IEnumerable<KeyValuePair<string, string>> Populate(string sentenceBeginning, string str, List<string> forms, int max);
    }
}
