/*
 * Builds a role from the NAME token text at stack offset 0, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class role_8850545cd8ad4488a43923333d8f8a76:role
    {




        public role_8850545cd8ad4488a43923333d8f8a76(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(0).m_value)).yytext,false)
		{
					
		}
    }
}
