/*
 * Builds instanceThe from the single at stack offset 0, with the leading flag false.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1367 "..\..\System.cs"


    public class instanceThe_1305e91f4d434bb6955cdab33273d87f:instanceThe
    {




        public instanceThe_1305e91f4d434bb6955cdab33273d87f(Tools.Parser yyq):base (yyq,false,(single)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
