/*
 * Builds instancer from the BIGNAME token text at stack offset 0, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class instancer_1a7b8594b3d04ae38c7808a1516a6687:instancer
    {




        public instancer_1a7b8594b3d04ae38c7808a1516a6687(Tools.Parser yyq):base (yyq, ((BIGNAME)(yyq.StackAt(0).m_value)).yytext,false)
		{
					
		}
    }
}
