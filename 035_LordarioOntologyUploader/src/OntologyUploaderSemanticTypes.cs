/*
 * Defines the contract for enumerating input lines, the StatementClass flags that tag statements
 * by kind, and the two upload formats, CNL and OWL.
 */
using System.Collections.Generic;


namespace Lordario.OntologyUploader
{
    internal interface IOntologyUploaderInputFormat
    {
        IEnumerator<string> GetInputEnumerator ();
    }

    //----------------------------------------------------------------
    //----------------------------------------------------------------

    [System.Flags]
    public enum StatementClass
    {
        /// <summary>
        /// Each kind has its own bit, so kinds can be combined with bitwise OR. Unassigned is zero,
        /// meaning no bit is set.
        /// </summary>
        Unassigned              = 0x000,
        References              = 0x001,
        Rules                   = 0x002,
        Concepts                = 0x004,
        Instances               = 0x008,
        DLAnnotations           = 0x010,
        Namespace               = 0x020,
        Comment                 = 0x040
    }

    //----------------------------------------------------------------

    internal enum UploadFileFormat
    {
        CNL,
        OWL
    }
}
