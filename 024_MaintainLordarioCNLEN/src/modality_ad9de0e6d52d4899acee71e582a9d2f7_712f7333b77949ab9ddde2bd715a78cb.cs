/*
 * Runs the base constructor first, then sets yytext to "□", the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1618 "..\..\System.cs"


    public class modality_ad9de0e6d52d4899acee71e582a9d2f7_712f7333b77949ab9ddde2bd715a78cb:modality_ad9de0e6d52d4899acee71e582a9d2f7
    {



        public modality_ad9de0e6d52d4899acee71e582a9d2f7_712f7333b77949ab9ddde2bd715a78cb(Tools.Parser yyq):base (yyq)
		{
		    yytext="□";		
		}
    }
}
