/*
 * Builds objectRoleExpr2 with the flags true and false, from the oobjectRelated at offset 0 and
 * the NAME text at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1085 "..\..\System.cs"


    public class objectRoleExpr2_379c7109f5cf4790b3ee7d97e0deb171:objectRoleExpr2
    {




        public objectRoleExpr2_379c7109f5cf4790b3ee7d97e0deb171(Tools.Parser yyq):base (yyq,true,(oobject)(oobjectRelated)(yyq.StackAt(0).m_value),((NAME)(yyq.StackAt(1).m_value)).yytext,false)
		{
					
		}
    }
}
