/*
 * Runs the base constructor first, then sets yytext to "◊◊", the text that exclusives and
 * exclusiveunion read from a modality.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1624 "..\..\System.cs"


    public class modality_118f7ebbe1be4b7a95f1d435e394e096_28bd5a230d4d4f07a4ed44e72530e573:modality_118f7ebbe1be4b7a95f1d435e394e096
    {



        public modality_118f7ebbe1be4b7a95f1d435e394e096_28bd5a230d4d4f07a4ed44e72530e573(Tools.Parser yyq):base (yyq)
		{
		    yytext="◊◊";		
		}
    }
}
