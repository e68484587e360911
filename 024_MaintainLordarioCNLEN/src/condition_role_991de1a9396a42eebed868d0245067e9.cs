/*
 * Builds condition_role marked condition_kind.None from the objectr at offset 2, the NAME text at
 * offset 1 and the objectr at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_role_991de1a9396a42eebed868d0245067e9:condition_role
    {






        public condition_role_991de1a9396a42eebed868d0245067e9(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(2).m_value),((NAME)(yyq.StackAt(1).m_value)).yytext,(objectr)(yyq.StackAt(0).m_value),condition_kind.None)
		{
					
		}
    }
}
