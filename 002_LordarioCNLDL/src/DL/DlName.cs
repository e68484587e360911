namespace Lordario.CNL.DL
{
    /// <summary>
    /// A name as DL text writes it: the word, then its namespace prefix in square brackets when it
    /// has one, as in "_Tom[zoo]".
    /// </summary>
    public class DlName
    {
        public string id;

        public class Parts
        {
            /// <summary>The prefix in brackets, or null when the name has none.</summary>
            public string term;
        }

        public Parts Split()
        {
            int i = id.IndexOf('[');
            if (i < 0 || !id.EndsWith("]")) return new Parts();
            return new Parts { term = id.Substring(i + 1, id.Length - i - 2) };
        }
    }
}
