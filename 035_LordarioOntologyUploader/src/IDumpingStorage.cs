/*
 * Declares a disposable store for statements of one StatementClass, with calls to add and remove
 * single statements and to read back the stored statements.
 */
using System.Collections.Generic;
using System;



namespace Lordario.OntologyUploader
{
    public interface IDumpingStorage : IDisposable
    {

        StatementClass      ClassOfStatementsToStore        { get; }
        void                Add                             ( string statement );
        void                Remove                          ( string statement );
        IEnumerable<string> GetNextStatements               ();

    }


}
