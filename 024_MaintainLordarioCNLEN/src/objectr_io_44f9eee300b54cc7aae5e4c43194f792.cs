/*
 * Wraps the identobject at parser stack offset 0 as an objectr_io node.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class objectr_io_44f9eee300b54cc7aae5e4c43194f792:objectr_io
    {




        public objectr_io_44f9eee300b54cc7aae5e4c43194f792(Tools.Parser yyq):base (yyq, (identobject)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
