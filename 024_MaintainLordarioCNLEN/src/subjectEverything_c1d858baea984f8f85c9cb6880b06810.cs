/*
 * Builds subjectEverything from the parser alone and reads no stack value.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectEverything_c1d858baea984f8f85c9cb6880b06810:subjectEverything
    {



        public subjectEverything_c1d858baea984f8f85c9cb6880b06810(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
