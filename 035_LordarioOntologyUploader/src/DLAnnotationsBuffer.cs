/*
 * Buffer for DLAnnotations statements; it only forwards the size limit and optional dumping
 * storage to StatementsBuffer.
 */
namespace Lordario.OntologyUploader
{
    internal class DLAnnotationsBuffer : StatementsBuffer
    {
        public DLAnnotationsBuffer(long maxBufferSize = -1, IDumpingStorage dumpingStorage = null)
            : base(maxBufferSize, dumpingStorage)
        {
        }
    }
}
