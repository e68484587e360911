namespace Lordario.LogManagement
{
    /// <summary>
    /// A log store that both reads and writes.
    /// </summary>
    public interface ILogManager : ILogManagerReader, ILogManagerWriter
    {
    }
}
