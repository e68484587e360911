// Stand-in for the CNL engine's English lexicon (part of the CNLTools stand-in, see CNLTools.cs):
// the word kinds, English names with their prefix, the naming convention between English and DL
// names and the language factory that CNLTools is registered with. Names keep the form they are
// written in: "cat", "Tom", "cat[zoo]".
using System;
using Lordario.CNL.DL;

namespace Lordario.CNL.EN
{
    /// <summary>The English lexicon.</summary>
    public static class endict
    {
    public enum WordKind
    {
        Normal,
        NormalForm,
        PastParticiple,
        SimplePast,
        PluralForm,
        Inverse,
        SAnd,
        Concept,
        Role,
        NOUN,
        ANON,
        Constant,
        // the word kinds the ontology editor (023/025) names
        Unknown,
        Noun,
        NounSg,
        VerbPart,
        Adjective,
        Adverb,
        AdjAdv,
        AdjSg,
        WhoGen,
        verb = Normal,
        noun = NOUN
    }
    }

    /// <summary>The English grammar's factory, registered with CNLTools for "en".</summary>
    public class CNLFactory
    {
        /// <summary>The lexicon the SPARQL generators take: it keeps names as they are written.</summary>
        public static readonly Func<string, string> lex = s => s;
    }

    /// <summary>An English name, optionally with its prefix in brackets: "cat[zoo]".</summary>
    public class EnName
    {
        public string id;

        public DlName.Parts Split()
        {
            return new DlName { id = id }.Split();
        }
    }

    public static class ENNameingConvention
    {
        /// <summary>English names and DL names are written alike; a leading article is dropped.</summary>
        public static DlName ToDL(EnName name, endict.WordKind kind)
        {
            var id = name.id.Trim();
            if (id.StartsWith("a ")) id = id.Substring(2);
            else if (id.StartsWith("an ")) id = id.Substring(3);
            return new DlName { id = id };
        }

        public static EnName FromDL(DlName name, endict.WordKind kind, bool isInstance)
        {
            return new EnName { id = name.id };
        }

        public static EnName FromDL(DlName name, bool isInstance = false)
        {
            return FromDL(name, endict.WordKind.NormalForm, isInstance);
        }
    }
}
