/*
 * Builds objectRoleExpr2 with the flag false, from the oobjectRelated at offset 0 cast to oobject
 * and the role at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 978 "..\..\System.cs"


    public class objectRoleExpr2_5b7bf5c0158d49388dd4b3f79ccee085:objectRoleExpr2
    {




        public objectRoleExpr2_5b7bf5c0158d49388dd4b3f79ccee085(Tools.Parser yyq):base (yyq,false,(oobject)(oobjectRelated)(yyq.StackAt(0).m_value),(role)(yyq.StackAt(1).m_value))
		{
					
		}
    }
}
