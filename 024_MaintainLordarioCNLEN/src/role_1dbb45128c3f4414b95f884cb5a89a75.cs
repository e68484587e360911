/*
 * Builds a role with a null name and the flag true, and reads no stack symbol.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 2023 "..\..\System.cs"


    public class role_1dbb45128c3f4414b95f884cb5a89a75:role
    {




        public role_1dbb45128c3f4414b95f884cb5a89a75(Tools.Parser yyq):base (yyq, (string)null,true)
		{
					
		}
    }
}
