/*
 * Builds subjectNo from the single at parser stack offset 0 alone.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectNo_204534255af94e77abbe27c53bfb0e91:subjectNo
    {




        public subjectNo_204534255af94e77abbe27c53bfb0e91(Tools.Parser yyq):base (yyq, (single)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
