/*
 * Extends the orObjectRoleExprChain at stack offset 2 with the objectRoleExpr at offset 0, keeping
 * the chain first.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class orObjectRoleExprChain_2852658f45b84434a33d0eaf3e15ec4b:orObjectRoleExprChain
    {






        public orObjectRoleExprChain_2852658f45b84434a33d0eaf3e15ec4b(Tools.Parser yyq):base (yyq, (orObjectRoleExprChain)(yyq.StackAt(2).m_value),(objectRoleExpr)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
