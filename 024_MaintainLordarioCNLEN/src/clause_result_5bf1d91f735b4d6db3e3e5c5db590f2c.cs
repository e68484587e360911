/*
 * Builds a clause_result from only the condition_result at parser stack offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class clause_result_5bf1d91f735b4d6db3e3e5c5db590f2c:clause_result
    {




        public clause_result_5bf1d91f735b4d6db3e3e5c5db590f2c(Tools.Parser yyq):base (yyq, (condition_result)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
