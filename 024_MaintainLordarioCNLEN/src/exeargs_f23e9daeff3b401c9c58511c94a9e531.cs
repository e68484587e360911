/*
 * Appends the identobject at stack offset 0 to the exeargs list at offset 2.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class exeargs_f23e9daeff3b401c9c58511c94a9e531:exeargs
    {






        public exeargs_f23e9daeff3b401c9c58511c94a9e531(Tools.Parser yyq):base (yyq, (exeargs)(yyq.StackAt(2).m_value),(identobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
