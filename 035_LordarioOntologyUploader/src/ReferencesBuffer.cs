/*
 * Buffer for References statements; forwards the limit and optional dumping storage to
 * StatementsBuffer.
 */
namespace Lordario.OntologyUploader
{
    internal class ReferencesBuffer : StatementsBuffer
    {
        public ReferencesBuffer(long maxBufferSize = -1, IDumpingStorage dumpingStorage = null)
            : base(maxBufferSize, dumpingStorage)
        {
        }
    }
}
