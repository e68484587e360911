/*
 * Extends the instanceList at stack offset 2 with the instance at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1399 "..\..\System.cs"


    public class instanceList_163bd5cfae13485083fbb5752af73239:instanceList
    {






        public instanceList_163bd5cfae13485083fbb5752af73239(Tools.Parser yyq):base (yyq, (instanceList)(yyq.StackAt(2).m_value),(instance)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
