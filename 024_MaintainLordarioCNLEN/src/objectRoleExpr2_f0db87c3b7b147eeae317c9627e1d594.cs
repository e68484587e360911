/*
 * Builds objectRoleExpr2 with both flags true, from the oobject at offset 0 and the NAME text at
 * offset 2.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1089 "..\..\System.cs"


    public class objectRoleExpr2_f0db87c3b7b147eeae317c9627e1d594:objectRoleExpr2
    {




        public objectRoleExpr2_f0db87c3b7b147eeae317c9627e1d594(Tools.Parser yyq):base (yyq,true,(oobject)(yyq.StackAt(0).m_value),((NAME)(yyq.StackAt(2).m_value)).yytext,true)
		{
					
		}
    }
}
