/*
 * Builds condition_result_sub from the identobject at stack offset 2 and the notidentobject at
 * offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1873 "..\..\System.cs"


    public class condition_result_sub_3907d5da7e214dfb88d374fb5adc35dc:condition_result_sub
    {






        public condition_result_sub_3907d5da7e214dfb88d374fb5adc35dc(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(2).m_value),(notidentobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
