/*
 * Wraps the notidentobject at parser stack offset 0 as an objectr_nio node, with no other
 * arguments.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1540 "..\..\System.cs"


    public class objectr_nio_fc703c778d55450796a05a86e0199999:objectr_nio
    {




        public objectr_nio_fc703c778d55450796a05a86e0199999(Tools.Parser yyq):base (yyq, (notidentobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
