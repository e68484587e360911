/*
 * Builds objectRoleExpr1 from the oobject at stack offset 0, with the leading flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 965 "..\..\System.cs"


    public class objectRoleExpr1_82b4ec68a03b4a0baec6a00e2dbc9d03:objectRoleExpr1
    {




        public objectRoleExpr1_82b4ec68a03b4a0baec6a00e2dbc9d03(Tools.Parser yyq):base (yyq,false,(oobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
