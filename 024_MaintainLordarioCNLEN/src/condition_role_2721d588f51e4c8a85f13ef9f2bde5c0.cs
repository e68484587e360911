/*
 * Builds condition_role marked condition_kind.Inv from the objectr at offset 4, the NAME text at
 * offset 2 and the objectr at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_role_2721d588f51e4c8a85f13ef9f2bde5c0:condition_role
    {






        public condition_role_2721d588f51e4c8a85f13ef9f2bde5c0(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(4).m_value),((NAME)(yyq.StackAt(2).m_value)).yytext,(objectr)(yyq.StackAt(0).m_value),condition_kind.Inv)
		{
					
		}
    }
}
