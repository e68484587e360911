/*
 * Builds notidentobject with the name, the number and the that all null, and reads no stack
 * symbol.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1865 "..\..\System.cs"


    public class notidentobject_2556bc24c23644ebaba8d56e8a277ab5:notidentobject
    {




        public notidentobject_2556bc24c23644ebaba8d56e8a277ab5(Tools.Parser yyq):base (yyq, (string)null,(string)null,(that)null)
		{
					
		}
    }
}
