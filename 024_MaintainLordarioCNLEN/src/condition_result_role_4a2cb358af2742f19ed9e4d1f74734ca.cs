/*
 * Builds condition_result_role marked condition_kind.None from the identobject at offset 2, the
 * NAME text at offset 1 and the identobject at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_result_role_4a2cb358af2742f19ed9e4d1f74734ca:condition_result_role
    {






        public condition_result_role_4a2cb358af2742f19ed9e4d1f74734ca(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(2).m_value),((NAME)(yyq.StackAt(1).m_value)).yytext,(identobject)(yyq.StackAt(0).m_value),condition_kind.None)
		{
					
		}
    }
}
