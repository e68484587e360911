/*
 * Supplies the parser's action override, returning null for every symbol and action number.
 */
using System;
using Tools;

namespace Maintain.Lordario.CNL.EN
{
    public partial class yyendl : YyParser
    {
        public override object Action(Parser yyq, SYMBOL yysym, int yyact) {
            return null;
        }
    }
}
