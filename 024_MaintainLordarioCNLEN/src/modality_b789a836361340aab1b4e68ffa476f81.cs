/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_b789a836361340aab1b4e68ffa476f81:modality
    {



        public modality_b789a836361340aab1b4e68ffa476f81(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
