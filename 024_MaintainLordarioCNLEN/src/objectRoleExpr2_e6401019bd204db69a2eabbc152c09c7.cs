/*
 * Builds objectRoleExpr2 with both flags true, from the oobjectRelated at offset 0 and the NAME
 * text at offset 2.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1093 "..\..\System.cs"


    public class objectRoleExpr2_e6401019bd204db69a2eabbc152c09c7:objectRoleExpr2
    {




        public objectRoleExpr2_e6401019bd204db69a2eabbc152c09c7(Tools.Parser yyq):base (yyq,true,(oobject)(oobjectRelated)(yyq.StackAt(0).m_value),((NAME)(yyq.StackAt(2).m_value)).yytext,true)
		{
					
		}
    }
}
