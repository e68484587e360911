/*
 * Builds instanceThe from the single at stack offset 0, with the leading flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1371 "..\..\System.cs"


    public class instanceThe_4cb80f9952894542994b9425739cd0ef:instanceThe
    {




        public instanceThe_4cb80f9952894542994b9425739cd0ef(Tools.Parser yyq):base (yyq,true,(single)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
