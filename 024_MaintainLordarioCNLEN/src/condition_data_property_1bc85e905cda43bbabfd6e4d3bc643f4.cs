/*
 * Builds condition_data_property from the objectr at offset 2, the NAME token text at offset 1 and
 * the abstractbound at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_data_property_1bc85e905cda43bbabfd6e4d3bc643f4:condition_data_property
    {






        public condition_data_property_1bc85e905cda43bbabfd6e4d3bc643f4(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(2).m_value),((NAME)(yyq.StackAt(1).m_value)).yytext,(abstractbound)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
