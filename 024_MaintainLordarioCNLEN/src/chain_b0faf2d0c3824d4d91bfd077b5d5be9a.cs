/*
 * Builds a chain from the existing chain at stack offset 3 and the role at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class chain_b0faf2d0c3824d4d91bfd077b5d5be9a:chain
    {






        public chain_b0faf2d0c3824d4d91bfd077b5d5be9a(Tools.Parser yyq):base (yyq, (chain)(yyq.StackAt(3).m_value),(role)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
