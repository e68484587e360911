/*
 * Builds subjectBigName from the VERYBIGNAME token text at stack offset 0, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectBigName_366f04599ea5469aa24c69610a364eec:subjectBigName
    {




        public subjectBigName_366f04599ea5469aa24c69610a364eec(Tools.Parser yyq):base (yyq, ((VERYBIGNAME)(yyq.StackAt(0).m_value)).yytext,true)
		{
					
		}
    }
}
