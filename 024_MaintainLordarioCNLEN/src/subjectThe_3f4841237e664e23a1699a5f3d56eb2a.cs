/*
 * Builds subjectThe from the single at stack offset 0, with the leading flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectThe_3f4841237e664e23a1699a5f3d56eb2a:subjectThe
    {




        public subjectThe_3f4841237e664e23a1699a5f3d56eb2a(Tools.Parser yyq):base (yyq,false,(single)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
