/*
 * Builds roleWithXY from the NAME token text at stack offset 1, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class roleWithXY_af8bbc5ffddc4a37b448a118ef1c4167:roleWithXY
    {




        public roleWithXY_af8bbc5ffddc4a37b448a118ef1c4167(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(1).m_value)).yytext,true)
		{
					
		}
    }
}
