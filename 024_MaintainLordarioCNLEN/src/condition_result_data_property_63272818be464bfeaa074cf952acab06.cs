/*
 * Builds condition_result_data_property from the identobject at offset 2, the NAME text at offset
 * 1 and the abstractbound at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class condition_result_data_property_63272818be464bfeaa074cf952acab06:condition_result_data_property
    {






        public condition_result_data_property_63272818be464bfeaa074cf952acab06(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(2).m_value),((NAME)(yyq.StackAt(1).m_value)).yytext,(abstractbound)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
