/*
 * Buffer for Rules statements; forwards the limit and optional dumping storage to
 * StatementsBuffer.
 */
namespace Lordario.OntologyUploader
{
    internal class RulesBuffer : StatementsBuffer
    {
        public RulesBuffer(long maxBufferSize = -1, IDumpingStorage dumpingStorage = null)
            : base(maxBufferSize, dumpingStorage)
        {
        }
    }
}
