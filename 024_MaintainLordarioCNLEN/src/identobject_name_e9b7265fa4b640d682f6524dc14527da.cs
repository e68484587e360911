/*
 * Builds identobject_name from the NAME text at stack offset 3 and the NAT token text at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1928 "..\..\System.cs"


    public class identobject_name_e9b7265fa4b640d682f6524dc14527da:identobject_name
    {






        public identobject_name_e9b7265fa4b640d682f6524dc14527da(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(3).m_value)).yytext,((NAT)(yyq.StackAt(1).m_value)).yytext)
		{
					
		}
    }
}
