/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_0523b8c92a1a4f4f801a5abbb2a3f347:modality
    {



        public modality_0523b8c92a1a4f4f801a5abbb2a3f347(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
