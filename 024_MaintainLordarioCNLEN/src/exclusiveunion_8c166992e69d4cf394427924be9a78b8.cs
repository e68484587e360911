/*
 * Builds exclusiveunion from the NAME text at offset 3, the orObjectRoleExprChain at offset 1 and
 * the modality yytext at offset 6.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class exclusiveunion_8c166992e69d4cf394427924be9a78b8:exclusiveunion
    {

        public exclusiveunion_8c166992e69d4cf394427924be9a78b8(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(3).m_value)).yytext,(orObjectRoleExprChain)(yyq.StackAt(1).m_value),((modality)(yyq.StackAt(6).m_value)).yytext)
		{
					
		}
    }
}
