/*
 * Wraps the instancer at parser stack offset 0 as an identobject_inst node, with no other
 * arguments.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1937 "..\..\System.cs"


    public class identobject_inst_a6f24f107ebc4fb0a644829076de3f1e:identobject_inst
    {




        public identobject_inst_a6f24f107ebc4fb0a644829076de3f1e(Tools.Parser yyq):base (yyq, (instancer)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
