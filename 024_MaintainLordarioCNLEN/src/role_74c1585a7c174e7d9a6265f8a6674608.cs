/*
 * Builds a role with a null name and the flag false, and reads no stack symbol.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 2027 "..\..\System.cs"


    public class role_74c1585a7c174e7d9a6265f8a6674608:role
    {




        public role_74c1585a7c174e7d9a6265f8a6674608(Tools.Parser yyq):base (yyq, (string)null,false)
		{
					
		}
    }
}
