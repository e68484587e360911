/*
 * Runs the base constructor first, then sets yytext to "~◊", the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1630 "..\..\System.cs"


    public class modality_74d6bc340f154e258041217f94b5cdb6_46af4b90983b4e2ba6f289c858bdc597:modality_74d6bc340f154e258041217f94b5cdb6
    {



        public modality_74d6bc340f154e258041217f94b5cdb6_46af4b90983b4e2ba6f289c858bdc597(Tools.Parser yyq):base (yyq)
		{
		    yytext="~◊";		
		}
    }
}
