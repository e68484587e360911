/*
 * Extends the andanyrolechain at stack offset 4 with the role at offset 1, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class andanyrolechain_3f14caebccd345c49bd9c2faf865fff6:andanyrolechain
    {






        public andanyrolechain_3f14caebccd345c49bd9c2faf865fff6(Tools.Parser yyq):base (yyq, (andanyrolechain)(yyq.StackAt(4).m_value),(role)(yyq.StackAt(1).m_value),false)
		{
					
		}
    }
}
