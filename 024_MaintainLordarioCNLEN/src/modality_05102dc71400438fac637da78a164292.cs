/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_05102dc71400438fac637da78a164292:modality
    {



        public modality_05102dc71400438fac637da78a164292(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
