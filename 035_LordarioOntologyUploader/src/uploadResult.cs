/*
 * Carries an upload's success flag and knowledge version in public fields set by the constructor.
 */
namespace Lordario.OntologyUploader
{
    public class UploadResult
    {
        public bool success;
        public long knowledgeVersion;

        public UploadResult(bool success, long knowledgeVersion)
        {
            this.success = success;
            this.knowledgeVersion = knowledgeVersion;
        }
    }
}
