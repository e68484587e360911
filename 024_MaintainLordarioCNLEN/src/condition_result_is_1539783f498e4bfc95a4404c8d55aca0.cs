/*
 * Builds condition_result_is over the identobject values at stack offsets 2 and 0, marked
 * condition_kind.Not.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_result_is_1539783f498e4bfc95a4404c8d55aca0:condition_result_is
    {






        public condition_result_is_1539783f498e4bfc95a4404c8d55aca0(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(2).m_value),(identobject)(yyq.StackAt(0).m_value),condition_kind.Not)
		{
					
		}
    }
}
