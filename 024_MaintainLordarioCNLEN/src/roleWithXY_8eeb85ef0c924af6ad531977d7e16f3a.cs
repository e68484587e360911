/*
 * Builds roleWithXY from the NAME token text at stack offset 1, with the flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class roleWithXY_8eeb85ef0c924af6ad531977d7e16f3a:roleWithXY
    {




        public roleWithXY_8eeb85ef0c924af6ad531977d7e16f3a(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(1).m_value)).yytext,false)
		{
					
		}
    }
}
