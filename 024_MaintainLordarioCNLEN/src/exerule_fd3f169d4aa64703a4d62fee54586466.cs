/*
 * Builds exerule from the clause at offset 6, the exeargs at offset 3 and the CODE token text at
 * offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class exerule_fd3f169d4aa64703a4d62fee54586466:exerule
    {






        public exerule_fd3f169d4aa64703a4d62fee54586466(Tools.Parser yyq):base (yyq, (clause)(yyq.StackAt(6).m_value),(exeargs)(yyq.StackAt(3).m_value),((CODE)(yyq.StackAt(1).m_value)).yytext)
		{
					
		}
    }
}
