/*
 * Builds instancer from the VERYBIGNAME token text at stack offset 0, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class instancer_a1d11f635e0348aa9d1c5a1187688762:instancer
    {




        public instancer_a1d11f635e0348aa9d1c5a1187688762(Tools.Parser yyq):base (yyq, ((VERYBIGNAME)(yyq.StackAt(0).m_value)).yytext,true)
		{
					
		}
    }
}
