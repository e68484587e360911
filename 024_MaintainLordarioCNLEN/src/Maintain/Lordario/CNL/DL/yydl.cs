/*
 * Overrides the parser action hook so every symbol and action yields null.
 */
using System;
using Tools;

namespace Maintain.Lordario.CNL.DL
{
    public partial class yydl : YyParser
    {
        public override object Action(Parser yyq, Tools.SYMBOL yysym, int yyact)
        {
            return null;
        }
    }
}
