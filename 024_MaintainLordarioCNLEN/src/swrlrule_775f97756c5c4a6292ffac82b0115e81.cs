/*
 * Builds swrlrule from the clause at stack offset 3 and the clause_result at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class swrlrule_775f97756c5c4a6292ffac82b0115e81:swrlrule
    {






        public swrlrule_775f97756c5c4a6292ffac82b0115e81(Tools.Parser yyq):base (yyq, (clause)(yyq.StackAt(3).m_value),(clause_result)(yyq.StackAt(1).m_value))
		{
					
		}
    }
}
