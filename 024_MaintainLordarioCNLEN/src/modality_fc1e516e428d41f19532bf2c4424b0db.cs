/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_fc1e516e428d41f19532bf2c4424b0db:modality
    {



        public modality_fc1e516e428d41f19532bf2c4424b0db(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
