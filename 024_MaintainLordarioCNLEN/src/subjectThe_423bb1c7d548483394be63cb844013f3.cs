/*
 * Builds subjectThe from the single at stack offset 0, with the leading flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectThe_423bb1c7d548483394be63cb844013f3:subjectThe
    {




        public subjectThe_423bb1c7d548483394be63cb844013f3(Tools.Parser yyq):base (yyq,true,(single)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
