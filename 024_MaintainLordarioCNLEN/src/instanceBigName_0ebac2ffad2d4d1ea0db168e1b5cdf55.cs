/*
 * Builds instanceBigName from the VERYBIGNAME token text at stack offset 0, with the flag true.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class instanceBigName_0ebac2ffad2d4d1ea0db168e1b5cdf55:instanceBigName
    {




        public instanceBigName_0ebac2ffad2d4d1ea0db168e1b5cdf55(Tools.Parser yyq):base (yyq, ((VERYBIGNAME)(yyq.StackAt(0).m_value)).yytext,true)
		{
					
		}
    }
}
