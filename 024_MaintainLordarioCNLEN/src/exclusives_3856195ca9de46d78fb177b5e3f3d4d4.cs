/*
 * Builds exclusives from the orObjectRoleExprChain at offset 2, then the yytext of the modality
 * deeper at offset 4.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1404 "..\..\System.cs"


    public class exclusives_3856195ca9de46d78fb177b5e3f3d4d4:exclusives
    {






        public exclusives_3856195ca9de46d78fb177b5e3f3d4d4(Tools.Parser yyq):base (yyq, (orObjectRoleExprChain)(yyq.StackAt(2).m_value),((modality)(yyq.StackAt(4).m_value)).yytext)
		{
					
		}
    }
}
