/*
 * Builds condition_result_is over the identobject values at stack offsets 2 and 0, marked
 * condition_kind.None.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_result_is_424abf87899343168081c487568de18b:condition_result_is
    {






        public condition_result_is_424abf87899343168081c487568de18b(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(2).m_value),(identobject)(yyq.StackAt(0).m_value),condition_kind.None)
		{
					
		}
    }
}
