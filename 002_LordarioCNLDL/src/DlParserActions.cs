/*
 * Overrides the parser's action hook so every action yields null.
 */
using System;
using Tools;
using Lordario.CNL;

namespace Lordario.CNL.DL
{
	public partial class DlParserActions : YyParser
{

public  override object Action( Parser yyq, SYMBOL yysym, int yyact)
{
	// The parser, symbol and action number are ignored, so nothing is built.
	return null;
}

}
}
