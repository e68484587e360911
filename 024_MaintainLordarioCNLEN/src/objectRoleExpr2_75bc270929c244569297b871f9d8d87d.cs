/*
 * Builds objectRoleExpr2 with the flag false, from the oobject at stack offset 0 and the role at
 * offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 974 "..\..\System.cs"


    public class objectRoleExpr2_75bc270929c244569297b871f9d8d87d:objectRoleExpr2
    {




        public objectRoleExpr2_75bc270929c244569297b871f9d8d87d(Tools.Parser yyq):base (yyq,false,(oobject)(yyq.StackAt(0).m_value),(role)(yyq.StackAt(1).m_value))
		{
					
		}
    }
}
