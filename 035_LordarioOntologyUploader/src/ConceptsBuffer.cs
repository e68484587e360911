/*
 * Buffer for Concepts statements; passes the limit and optional dumping storage straight to
 * StatementsBuffer.
 */
namespace Lordario.OntologyUploader
{
    internal class ConceptsBuffer : StatementsBuffer
    {
        public ConceptsBuffer(long maxBufferSize = -1, IDumpingStorage dumpingStorage = null)
            : base(maxBufferSize, dumpingStorage)
        {
        }
    }
}
