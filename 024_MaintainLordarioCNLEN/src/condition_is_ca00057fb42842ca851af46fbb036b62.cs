/*
 * Builds condition_is over the objectr values at stack offsets 2 and 0, marked condition_kind.Not.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_is_ca00057fb42842ca851af46fbb036b62:condition_is
    {






        public condition_is_ca00057fb42842ca851af46fbb036b62(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(2).m_value),(objectr)(yyq.StackAt(0).m_value),condition_kind.Not)
		{
					
		}
    }
}
