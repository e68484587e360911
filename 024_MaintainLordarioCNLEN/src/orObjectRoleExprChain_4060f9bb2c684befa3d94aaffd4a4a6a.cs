/*
 * Starts an orObjectRoleExprChain from two objectRoleExpr values, taken from stack offsets 2 and
 * 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class orObjectRoleExprChain_4060f9bb2c684befa3d94aaffd4a4a6a:orObjectRoleExprChain
    {






        public orObjectRoleExprChain_4060f9bb2c684befa3d94aaffd4a4a6a(Tools.Parser yyq):base (yyq, (objectRoleExpr)(yyq.StackAt(2).m_value),(objectRoleExpr)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
