/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_ad9de0e6d52d4899acee71e582a9d2f7:modality
    {



        public modality_ad9de0e6d52d4899acee71e582a9d2f7(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
