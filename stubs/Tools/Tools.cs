// Stand-in for the CSTools lex/yacc runtime (assembly "Tools") that the generated CNL lexer and
// parser classes derive from. It carries only the members those classes call: the symbol and token
// bases, the parse stack they read their children from, the lexer with its start states, and the
// action hooks. The parse and scan tables are not part of the product, so nothing here drives a
// parse.
using System.Collections.Generic;

namespace Tools
{
    /// <summary>Handles lexer and parser errors; says whether they are thrown as exceptions.</summary>
    public class ErrorHandler
    {
        public bool throwExceptions;

        public ErrorHandler(bool ex)
        {
            throwExceptions = ex;
        }
    }

    /// <summary>One entry of the parse stack: the symbol reduced or shifted there.</summary>
    public class ParseStackEntry
    {
        public SYMBOL m_value;

        public ParseStackEntry(SYMBOL value)
        {
            m_value = value;
        }
    }

    /// <summary>Grammar symbol: the base of every token and every syntax node.</summary>
    public class SYMBOL
    {
        public string yytext = "";

        protected SYMBOL()
        {
        }

        public SYMBOL(Parser yyp)
        {
        }

        public virtual string yyname { get { return "SYMBOL"; } }
        public virtual int yynum { get { return 0; } }
    }

    /// <summary>A token: a symbol made by the lexer, carrying the text it matched.</summary>
    public class TOKEN : SYMBOL
    {
        public TOKEN(Lexer yyl)
        {
            if (yyl != null)
                yytext = yyl.yytext;
        }

        public override string yyname { get { return "TOKEN"; } }
    }

    /// <summary>The error symbol the parser shifts when it recovers from a syntax error.</summary>
    public class error : SYMBOL
    {
        public error(Parser yyp) : base(yyp)
        {
        }

        public override string yyname { get { return "error"; } }
    }

    /// <summary>Scanner description: the error handler and the rule actions of a generated lexer.</summary>
    public class YyLexer
    {
        public ErrorHandler erh;

        public YyLexer(ErrorHandler eh)
        {
            erh = eh;
        }

        /// <summary>Runs the action code of a matched rule; null means no token.</summary>
        public virtual TOKEN OldAction(Lexer yym, ref string yytext, int action, ref bool reject)
        {
            return null;
        }
    }

    /// <summary>Lexer: holds the current match and start state, and runs rule actions.</summary>
    public class Lexer
    {
        public YyLexer tokens;
        public string yytext = "";
        public string m_state = "YYINITIAL";

        public Lexer(YyLexer tks)
        {
            tokens = tks;
        }

        /// <summary>Switches the start state that decides which rules can match next.</summary>
        public void yy_begin(string newstate)
        {
            m_state = newstate;
        }
    }

    /// <summary>Parser description: the semantic action hook of a generated parser.</summary>
    public class YyParser
    {
        public virtual object Action(Parser yyq, SYMBOL yysym, int yyact)
        {
            return null;
        }
    }

    /// <summary>Parser: the parse stack the reduced symbols read their right-hand side from.</summary>
    public class Parser
    {
        protected readonly List<ParseStackEntry> m_stack = new List<ParseStackEntry>();

        /// <summary>Shifts a symbol (the parse driver that would call this needs the missing tables).</summary>
        public void Push(SYMBOL value)
        {
            m_stack.Add(new ParseStackEntry(value));
        }

        /// <summary>The entry <paramref name="depth"/> places below the top of the stack (0 is the top).</summary>
        public ParseStackEntry StackAt(int depth)
        {
            return m_stack[m_stack.Count - 1 - depth];
        }
    }
}
