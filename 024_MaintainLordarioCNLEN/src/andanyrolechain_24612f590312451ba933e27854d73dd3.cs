/*
 * Builds an andanyrolechain from the role at parser stack offset 1, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class andanyrolechain_24612f590312451ba933e27854d73dd3:andanyrolechain
    {




        public andanyrolechain_24612f590312451ba933e27854d73dd3(Tools.Parser yyq):base (yyq, (role)(yyq.StackAt(1).m_value),false)
		{
					
		}
    }
}
