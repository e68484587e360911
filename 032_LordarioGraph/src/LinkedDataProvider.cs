namespace Lordario.Graph
{
    /// <summary>
    /// A store of the knowledge graph that can both be read and written.
    /// </summary>
    public interface LinkedDataProvider : LinkedDataReader, LinkedDataWriter
    {
    }
}
