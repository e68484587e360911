/*
 * Builds exerule from the clause at offset 6, the exeargs at offset 3 and the VERYBIGNAME token
 * text at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class exerule_d95650ee335642529d1a8a572d323914:exerule
    {

        public exerule_d95650ee335642529d1a8a572d323914(Tools.Parser yyq):base (yyq, (clause)(yyq.StackAt(6).m_value),(exeargs)(yyq.StackAt(3).m_value),((VERYBIGNAME)(yyq.StackAt(1).m_value)).yytext)
		{
					
		}
    }
}
