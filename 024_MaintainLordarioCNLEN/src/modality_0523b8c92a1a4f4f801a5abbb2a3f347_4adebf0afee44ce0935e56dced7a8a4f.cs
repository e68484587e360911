/*
 * Runs the base constructor, then sets yytext to an empty string, the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1608 "..\..\System.cs"


    public class modality_0523b8c92a1a4f4f801a5abbb2a3f347_4adebf0afee44ce0935e56dced7a8a4f:modality_0523b8c92a1a4f4f801a5abbb2a3f347
    {



        public modality_0523b8c92a1a4f4f801a5abbb2a3f347_4adebf0afee44ce0935e56dced7a8a4f(Tools.Parser yyq):base (yyq)
		{
		    yytext="";		
		}
    }
}
