/*
 * Extends the clause_result at stack offset 2 with the condition_result at offset 0, in that
 * order.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class clause_result_42a2f03151cb4cffaa7bcb278ab39b07:clause_result
    {






        public clause_result_42a2f03151cb4cffaa7bcb278ab39b07(Tools.Parser yyq):base (yyq, (clause_result)(yyq.StackAt(2).m_value),(condition_result)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
