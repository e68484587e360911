/*
 * Starts a chain from two roles, taken from parser stack offsets 3 and 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class chain_b6599af9059749a6b133f5046e0ea1de:chain
    {






        public chain_b6599af9059749a6b133f5046e0ea1de(Tools.Parser yyq):base (yyq, (role)(yyq.StackAt(3).m_value),(role)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
