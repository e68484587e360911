/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_b95ea006bbca462999b6ba32021f7c5d:modality
    {



        public modality_b95ea006bbca462999b6ba32021f7c5d(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
