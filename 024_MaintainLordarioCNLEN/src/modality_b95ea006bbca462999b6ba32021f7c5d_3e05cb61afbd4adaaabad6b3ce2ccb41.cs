/*
 * Runs the base constructor first, then sets yytext to "◊", the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1621 "..\..\System.cs"


    public class modality_b95ea006bbca462999b6ba32021f7c5d_3e05cb61afbd4adaaabad6b3ce2ccb41:modality_b95ea006bbca462999b6ba32021f7c5d
    {



        public modality_b95ea006bbca462999b6ba32021f7c5d_3e05cb61afbd4adaaabad6b3ce2ccb41(Tools.Parser yyq):base (yyq)
		{
		    yytext="◊";		
		}
    }
}
