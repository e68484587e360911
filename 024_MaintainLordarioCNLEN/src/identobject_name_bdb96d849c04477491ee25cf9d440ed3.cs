/*
 * Builds identobject_name with a null name and the NAT token text from stack offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1933 "..\..\System.cs"


    public class identobject_name_bdb96d849c04477491ee25cf9d440ed3:identobject_name
    {





        public identobject_name_bdb96d849c04477491ee25cf9d440ed3(Tools.Parser yyq):base (yyq, (string)null,((NAT)(yyq.StackAt(1).m_value)).yytext)
		{
					
		}
    }
}
