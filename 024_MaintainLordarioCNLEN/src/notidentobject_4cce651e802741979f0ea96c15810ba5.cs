/*
 * Builds notidentobject from the NAME text at offset 3 and the NAT text at offset 1, with a null
 * that.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1861 "..\..\System.cs"


    public class notidentobject_4cce651e802741979f0ea96c15810ba5:notidentobject
    {






        public notidentobject_4cce651e802741979f0ea96c15810ba5(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(3).m_value)).yytext,((NAT)(yyq.StackAt(1).m_value)).yytext,(that)null)
		{
					
		}
    }
}
