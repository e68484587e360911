/*
 * Builds notidentobject from the NAME text at stack offset 0, with a null number and a null that.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1857 "..\..\System.cs"


    public class notidentobject_ff30b4d3cb074cec87f239ba30f6eb31:notidentobject
    {




        public notidentobject_ff30b4d3cb074cec87f239ba30f6eb31(Tools.Parser yyq):base (yyq, ((NAME)(yyq.StackAt(0).m_value)).yytext,(string)null,(that)null)
		{
					
		}
    }
}
