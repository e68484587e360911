/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_cbfa150e950d45e7a576a45ab0572df6:modality
    {



        public modality_cbfa150e950d45e7a576a45ab0572df6(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
