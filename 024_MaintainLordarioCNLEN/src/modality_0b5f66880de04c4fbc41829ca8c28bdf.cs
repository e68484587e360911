/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_0b5f66880de04c4fbc41829ca8c28bdf:modality
    {



        public modality_0b5f66880de04c4fbc41829ca8c28bdf(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
