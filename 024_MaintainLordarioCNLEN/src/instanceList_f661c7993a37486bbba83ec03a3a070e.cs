/*
 * Starts an instanceList from two instances, taken from stack offsets 2 and 0.
 */
namespace Maintain.Lordario.CNL.EN
{
#line 1395 "..\..\System.cs"


    public class instanceList_f661c7993a37486bbba83ec03a3a070e:instanceList
    {






        public instanceList_f661c7993a37486bbba83ec03a3a070e(Tools.Parser yyq):base (yyq, (instance)(yyq.StackAt(2).m_value),(instance)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
