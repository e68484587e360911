/*
 * Builds instanceBigName from the BIGNAME token text at stack offset 0, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class instanceBigName_03615956f93d4314beda0652e012addd:instanceBigName
    {




        public instanceBigName_03615956f93d4314beda0652e012addd(Tools.Parser yyq):base (yyq, ((BIGNAME)(yyq.StackAt(0).m_value)).yytext,false)
		{
					
		}
    }
}
