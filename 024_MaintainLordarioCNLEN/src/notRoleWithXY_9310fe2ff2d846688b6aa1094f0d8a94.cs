/*
 * Builds notRoleWithXY from the NAME token text at stack offset 1, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class notRoleWithXY_9310fe2ff2d846688b6aa1094f0d8a94:notRoleWithXY
    {




        public notRoleWithXY_9310fe2ff2d846688b6aa1094f0d8a94(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(1).m_value)).yytext,true)
		{
					
		}
    }
}
