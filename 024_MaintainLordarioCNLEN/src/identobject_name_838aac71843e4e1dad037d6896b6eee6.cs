/*
 * Builds identobject_name from the NAME text at stack offset 0 and passes null for the number.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1920 "..\..\System.cs"


    public class identobject_name_838aac71843e4e1dad037d6896b6eee6:identobject_name
    {




        public identobject_name_838aac71843e4e1dad037d6896b6eee6(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(0).m_value)).yytext,(string)null)
		{
					
		}
    }
}
