/*
 * Builds condition_definition from the objectr at stack offset 2 and the oobject at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_definition_440b42866af2429cb369bdc549b5fd8f:condition_definition
    {






        public condition_definition_440b42866af2429cb369bdc549b5fd8f(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(2).m_value),(oobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
