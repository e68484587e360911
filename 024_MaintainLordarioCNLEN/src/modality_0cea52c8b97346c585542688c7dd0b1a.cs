/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_0cea52c8b97346c585542688c7dd0b1a:modality
    {



        public modality_0cea52c8b97346c585542688c7dd0b1a(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
