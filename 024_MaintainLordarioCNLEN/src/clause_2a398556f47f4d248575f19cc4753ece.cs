/*
 * Builds a clause from the single condition at parser stack offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class clause_2a398556f47f4d248575f19cc4753ece:clause
    {




        public clause_2a398556f47f4d248575f19cc4753ece(Tools.Parser yyq):base (yyq, (condition)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
