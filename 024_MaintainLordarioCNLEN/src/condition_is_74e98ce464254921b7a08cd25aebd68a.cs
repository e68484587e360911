/*
 * Builds condition_is over the objectr values at stack offsets 2 and 0, marked
 * condition_kind.None.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_is_74e98ce464254921b7a08cd25aebd68a:condition_is
    {






        public condition_is_74e98ce464254921b7a08cd25aebd68a(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(2).m_value),(objectr)(yyq.StackAt(0).m_value),condition_kind.None)
		{
					
		}
    }
}
