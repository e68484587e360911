/*
 * Passes only the parser to the modality constructor and adds nothing more.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class modality_99602f420d45413e956b8ba5aacac1e5:modality
    {



        public modality_99602f420d45413e956b8ba5aacac1e5(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
