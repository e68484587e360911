/*
 * Builds subjectEvery from the single at parser stack offset 0 alone.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectEvery_479adb48f575418494cd3448a5f7e084:subjectEvery
    {




        public subjectEvery_479adb48f575418494cd3448a5f7e084(Tools.Parser yyq):base (yyq, (single)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
