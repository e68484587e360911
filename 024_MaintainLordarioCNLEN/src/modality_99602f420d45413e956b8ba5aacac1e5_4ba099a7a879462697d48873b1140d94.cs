/*
 * Runs the base constructor first, then sets yytext to "~◊◊", the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1627 "..\..\System.cs"


    public class modality_99602f420d45413e956b8ba5aacac1e5_4ba099a7a879462697d48873b1140d94:modality_99602f420d45413e956b8ba5aacac1e5
    {



        public modality_99602f420d45413e956b8ba5aacac1e5_4ba099a7a879462697d48873b1140d94(Tools.Parser yyq):base (yyq)
		{
		    yytext="~◊◊";		
		}
    }
}
