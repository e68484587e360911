/*
 * Builds subjectEverything from the that at parser stack offset 0, using the constructor that
 * takes it.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectEverything_d763ffad58fd46dfb5b188ec2f84c577:subjectEverything
    {




        public subjectEverything_d763ffad58fd46dfb5b188ec2f84c577(Tools.Parser yyq):base (yyq, (that)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
