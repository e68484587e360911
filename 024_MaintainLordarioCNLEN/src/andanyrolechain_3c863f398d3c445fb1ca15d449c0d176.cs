/*
 * Extends the andanyrolechain at stack offset 5 with the role at offset 2, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class andanyrolechain_3c863f398d3c445fb1ca15d449c0d176:andanyrolechain
    {






        public andanyrolechain_3c863f398d3c445fb1ca15d449c0d176(Tools.Parser yyq):base (yyq, (andanyrolechain)(yyq.StackAt(5).m_value),(role)(yyq.StackAt(2).m_value),true)
		{
					
		}
    }
}
