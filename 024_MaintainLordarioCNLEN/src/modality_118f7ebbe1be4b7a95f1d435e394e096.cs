/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_118f7ebbe1be4b7a95f1d435e394e096:modality
    {



        public modality_118f7ebbe1be4b7a95f1d435e394e096(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
