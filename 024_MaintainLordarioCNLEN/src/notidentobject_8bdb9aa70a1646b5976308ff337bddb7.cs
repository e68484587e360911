/*
 * Builds notidentobject from the NAT text at stack offset 1, with a null name and a null that.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1869 "..\..\System.cs"


    public class notidentobject_8bdb9aa70a1646b5976308ff337bddb7:notidentobject
    {





        public notidentobject_8bdb9aa70a1646b5976308ff337bddb7(Tools.Parser yyq):base (yyq, (string)null,((NAT)(yyq.StackAt(1).m_value)).yytext,(that)null)
		{
					
		}
    }
}
