/*
 * Starts an exeargs list from the single identobject at stack offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class exeargs_45e1eb32dc3a423897b26c3f77a95e6b:exeargs
    {




        public exeargs_45e1eb32dc3a423897b26c3f77a95e6b(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
