/*
 * Runs the base constructor first, then sets yytext to "~□", the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1633 "..\..\System.cs"


    public class modality_ace985a0dda0466cbd5ff8bc70e4db09_83d20c18a0844429b0e25dd208144b5a:modality_ace985a0dda0466cbd5ff8bc70e4db09
    {



        public modality_ace985a0dda0466cbd5ff8bc70e4db09_83d20c18a0844429b0e25dd208144b5a(Tools.Parser yyq):base (yyq)
		{
		    yytext="~□";		
		}
    }
}
