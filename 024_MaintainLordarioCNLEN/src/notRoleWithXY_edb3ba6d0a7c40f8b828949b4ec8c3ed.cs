/*
 * Builds notRoleWithXY from the NAME token text at stack offset 1, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class notRoleWithXY_edb3ba6d0a7c40f8b828949b4ec8c3ed:notRoleWithXY
    {




        public notRoleWithXY_edb3ba6d0a7c40f8b828949b4ec8c3ed(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(1).m_value)).yytext,false)
		{
					
		}
    }
}
