// Stand-in for the CAKE engine object model (assembly Cake.Engine), the members knowledgeMANAGER's
// exports read: notes as plain text, the English rendering of a term, the pivot flag of a
// language, the kind of a relationship, the name of a KE and the region of a language. Written
// from the callers.
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Cake.Engine
{
    public partial class Term
    {
        /// <summary>The scope note without its markup (empty when there is none).</summary>
        public string ScopeNoteAsPlain => AsPlain(ScopeNote);

        /// <summary>The second (English) scope note without its markup.</summary>
        public string ScopeNoteBAsPlain => AsPlain(ScopeNoteB);

        /// <summary>The free text in the term's own language, without its markup.</summary>
        public string Idiom1AsPlain => AsPlain(FreeText);

        /// <summary>The free text in English, without its markup.</summary>
        public string Idiom2AsPlain => AsPlain(FreeTextB);

        /// <summary>The name of the term's translation into English; its own name when it has none.</summary>
        public string TranslationInEnglishAsString
        {
            get
            {
                Language english = Engine?.Languages.Values.FirstOrDefault(l => l != Language && (l.TwoLetterLanguage == "en" || l.WordLanguage == "English"));
                return GetTranslationTerm(english)?.NormalizedName ?? NormalizedName;
            }
        }

        /// <summary>Text of a note kept as HTML: tags dropped, entities decoded.</summary>
        internal static string AsPlain(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
        }
    }

    public partial class Language
    {
        public bool IsPivot => Engine != null && Engine.PivotLanguage == this;
    }

    public partial class KE
    {
        public string NameFormat => Term?.NormalizedNameFormat;
    }

    public static class Extensions
    {
        public static string TwoLetterISORegionName(this Language language)
        {
            return language?.TwoLetterISORegionName();
        }
    }
}
