/*
 * Builds objectRoleExpr3 from the that at stack offset 0 and the role at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 982 "..\..\System.cs"


    public class objectRoleExpr3_598ff3a07bc84f3c8d84d65c88c0103d:objectRoleExpr3
    {




        public objectRoleExpr3_598ff3a07bc84f3c8d84d65c88c0103d(Tools.Parser yyq):base (yyq,(that)(yyq.StackAt(0).m_value),(role)(yyq.StackAt(1).m_value))
		{
					
		}
    }
}
