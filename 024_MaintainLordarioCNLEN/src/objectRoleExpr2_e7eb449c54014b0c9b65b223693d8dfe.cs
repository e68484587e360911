/*
 * Builds objectRoleExpr2 with the flag false, from a null oobject and the role at stack offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 970 "..\..\System.cs"


    public class objectRoleExpr2_e7eb449c54014b0c9b65b223693d8dfe:objectRoleExpr2
    {




        public objectRoleExpr2_e7eb449c54014b0c9b65b223693d8dfe(Tools.Parser yyq):base (yyq,false,(oobject)(null),(role)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
