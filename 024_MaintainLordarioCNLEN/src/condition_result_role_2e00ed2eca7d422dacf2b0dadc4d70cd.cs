/*
 * Builds condition_result_role marked condition_kind.Inv from the identobject at offset 4, the
 * NAME text at offset 2 and the identobject at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_result_role_2e00ed2eca7d422dacf2b0dadc4d70cd:condition_result_role
    {






        public condition_result_role_2e00ed2eca7d422dacf2b0dadc4d70cd(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(4).m_value),((NAME)(yyq.StackAt(2).m_value)).yytext,(identobject)(yyq.StackAt(0).m_value),condition_kind.Inv)
		{
					
		}
    }
}
