/*
 * Builds an andanyrolechain from the role at parser stack offset 2, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class andanyrolechain_054d26ce369e4a99846902918077e3a3:andanyrolechain
    {




        public andanyrolechain_054d26ce369e4a99846902918077e3a3(Tools.Parser yyq):base (yyq, (role)(yyq.StackAt(2).m_value),true)
		{
					
		}
    }
}
