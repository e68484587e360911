/*
 * Builds subjectNothing from the parser alone and reads no stack value.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class subjectNothing_d9baf329567b403389a4cb11b3df67c3:subjectNothing
    {



        public subjectNothing_d9baf329567b403389a4cb11b3df67c3(Tools.Parser yyq):base (yyq)
		{
					
		}
    }
}
