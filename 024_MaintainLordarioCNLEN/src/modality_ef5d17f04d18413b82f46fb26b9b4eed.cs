/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_ef5d17f04d18413b82f46fb26b9b4eed:modality
    {



        public modality_ef5d17f04d18413b82f46fb26b9b4eed(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
