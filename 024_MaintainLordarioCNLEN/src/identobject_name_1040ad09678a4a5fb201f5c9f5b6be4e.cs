/*
 * Builds identobject_name with null for both the name and the number, and reads no stack symbol.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1924 "..\..\System.cs"


    public class identobject_name_1040ad09678a4a5fb201f5c9f5b6be4e:identobject_name
    {




        public identobject_name_1040ad09678a4a5fb201f5c9f5b6be4e(Tools.Parser yyq):base (yyq, (string)null,(string)null)
		{
					
		}
    }
}
