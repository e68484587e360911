/*
 * Adds nothing to StatementsBuffer; it forwards the size limit and optional dumping storage, which
 * default to -1 and none.
 */
namespace Lordario.OntologyUploader
{
    /// <summary>
    /// Stores instances statements.
    /// </summary>
    internal class InstancesBuffer : StatementsBuffer
    {
        public InstancesBuffer(long maxBufferSize = -1, IDumpingStorage dumpingStorage = null)
            : base(maxBufferSize, dumpingStorage)
        {
        }
    }
}
