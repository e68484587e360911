/*
 * Extends the clause at stack offset 2 with the condition at offset 0.
 */
namespace Maintain.Lordario.CNL.EN
{
    public class clause_095df3ba7e27448991790a399e2c1f23:clause
    {






        public clause_095df3ba7e27448991790a399e2c1f23(Tools.Parser yyq):base (yyq, (clause)(yyq.StackAt(2).m_value),(condition)(yyq.StackAt(0).m_value))
		{
					
		}
    }
}
