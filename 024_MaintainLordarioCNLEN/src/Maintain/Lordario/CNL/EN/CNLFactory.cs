namespace Maintain.Lordario.CNL.EN
{
    /// <summary>
    /// Names the legacy English grammar to CNLTools (Maintainer makes its tools with it). The
    /// grammar's lexer and parser tables are not in the sources, so it carries nothing else.
    /// </summary>
    public static class CNLFactory
    {
    }
}
