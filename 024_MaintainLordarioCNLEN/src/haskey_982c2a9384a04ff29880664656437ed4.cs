/*
 * Builds haskey from the objectRoleExpr at stack offset 3 and the andanyrolechain at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1366 "..\..\System.cs"


    public class haskey_982c2a9384a04ff29880664656437ed4:haskey
    {






        public haskey_982c2a9384a04ff29880664656437ed4(Tools.Parser yyq):base (yyq, (objectRoleExpr)(yyq.StackAt(3).m_value),(andanyrolechain)(yyq.StackAt(1).m_value))
		{
					
		}
    }
}
