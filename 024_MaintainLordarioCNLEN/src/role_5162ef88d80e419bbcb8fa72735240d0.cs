/*
 * Builds a role from the NAME token text at stack offset 1, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class role_5162ef88d80e419bbcb8fa72735240d0:role
    {




        public role_5162ef88d80e419bbcb8fa72735240d0(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(1).m_value)).yytext,true)
		{
					
		}
    }
}
