/*
 * Declares a store that takes statements tagged with a StatementClass and gives them back as
 * OntologyPackage batches or as arrays of sentence strings. It also exposes a package size, a
 * total package count and a flag that marks when all input has been read.
 */
using System.Collections.Generic;
using Lordario.Client;
using Lordario.OntologyUploader.Visual;



namespace Lordario.OntologyUploader
{
    public interface IClassificationStorageManager
    {
        int                                 PackageSize                                 { get; }
        bool                                AllRead                                     { get; set; }
        void                                Add( StatementClass statementClass, string statement );
        IEnumerable<OntologyPackage>        GetNextPackage                              ();
        IEnumerator<string[]>               GetNextSentences                            ( ILordarioClient client, PendingProcesses pendingProcesses );
        int                                 GetTotalNumberOfPackages                    ();
    }
}
