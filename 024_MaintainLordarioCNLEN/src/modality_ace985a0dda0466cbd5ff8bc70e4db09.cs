/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_ace985a0dda0466cbd5ff8bc70e4db09:modality
    {



        public modality_ace985a0dda0466cbd5ff8bc70e4db09(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
