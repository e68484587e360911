/*
 * Builds condition_exists from the objectr at stack offset 1 alone and ignores the symbol at
 * offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1508 "..\..\System.cs"


    public class condition_exists_f0024d6d5d454405ab04054b9d686a79:condition_exists
    {




        public condition_exists_f0024d6d5d454405ab04054b9d686a79(Tools.Parser yyq):base (yyq, (objectr)(yyq.StackAt(1).m_value))
		{
					
		}
    }
}
