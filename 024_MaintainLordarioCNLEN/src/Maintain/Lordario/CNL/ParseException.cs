/*
 * Signals a parse failure with its line, column and position in the source text, and builds a
 * short excerpt of that text with a caret after the failing character.
 */
namespace Maintain.Lordario.CNL
{
    using System;
    using System.Text;

    public class ParseException : Exception
    {
        public int Line { get; private set; }
        public int Column { get; private set; }
        public int Pos { get; private set; }
        public string Context { get; private set; }

        public ParseException(string message, int line, int column, int pos, string context) 
            : base(message)
        {
            this.Context = context;
            this.Line = line;
            this.Column = column;
            // Shifts pos down by one and clamps it into the context; an empty context leaves Pos
            // at -1, and a null context throws here.
            Pos = pos - 1;
            if (Pos < 0) Pos = 0;
            if (Pos > context.Length - 1) Pos = context.Length - 1;
        }

        public string Hint
        {
            get
            {
                try
                {
                    int m = 100;
                    int start = Pos - m > 0 ? Pos - m : 0;
                    int end = Pos + m < Context.Length ? Pos + m : Context.Length - 1;
                    StringBuilder sb = new StringBuilder();
                    // Example: Pos 5 in 20 characters gives start 0 and end 19, so the hint is
                    // characters 0 to 5, the caret, then characters 6 to 18.
                    if (Pos - start + 1 > 0) sb.Append(Context.Substring(start, Pos - start + 1));
                    sb.Append("^");
                    if (Pos + 1 < Context.Length - 1 && end - Pos - 1 > 0) 
                        sb.Append(Context.Substring(Pos + 1, end - Pos - 1)); 
                    return sb.ToString();
                }
                catch
                {
                    return "fatal error while generating the hint";
                }
            }
        }
    }
}
