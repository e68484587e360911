/*
 * Builds objectRoleExpr1 from the oobject at stack offset 0, with the leading flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1074 "..\..\System.cs"


    public class objectRoleExpr1_74ade734b6ee4537b351018365f625c3:objectRoleExpr1
    {




        public objectRoleExpr1_74ade734b6ee4537b351018365f625c3(Tools.Parser yyq):base (yyq,true,(oobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
