/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_74d6bc340f154e258041217f94b5cdb6:modality
    {



        public modality_74d6bc340f154e258041217f94b5cdb6(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
