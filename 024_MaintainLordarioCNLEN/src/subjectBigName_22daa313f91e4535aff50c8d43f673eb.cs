/*
 * Builds subjectBigName from the BIGNAME token text at stack offset 0, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectBigName_22daa313f91e4535aff50c8d43f673eb:subjectBigName
    {




        public subjectBigName_22daa313f91e4535aff50c8d43f673eb(Tools.Parser yyq):base (yyq, ((BIGNAME)(yyq.StackAt(0).m_value)).yytext,false)
		{
					
		}
    }
}
