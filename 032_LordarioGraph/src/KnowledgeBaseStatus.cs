namespace Lordario.Graph
{
    /// <summary>
    /// The attached knowledge base status, read and written.
    /// </summary>
    public interface KnowledgeBaseStatus : KnowledgeBaseStatusReader, KnowledgeBaseStatusWriter
    {
    }
}
