/*
 * Builds objectRoleExpr2 with the flags true and false, from the oobject at offset 0 and the NAME
 * text at offset 1.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1081 "..\..\System.cs"


    public class objectRoleExpr2_af9d9cbe01694b9d9a3d02709a764272:objectRoleExpr2
    {




        public objectRoleExpr2_af9d9cbe01694b9d9a3d02709a764272(Tools.Parser yyq):base (yyq,true,(oobject)(yyq.StackAt(0).m_value),((NAME)(yyq.StackAt(1).m_value)).yytext,false)
		{
					
		}
    }
}
