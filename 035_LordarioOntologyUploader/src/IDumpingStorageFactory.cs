/*
 * Declares a factory that creates dumping storages for a StatementClass, optionally under a name,
 * and reports the largest statement buffer size it allows.
 */
namespace Lordario.OntologyUploader
{
    public interface IDumpingStorageFactory
    {

        long                    MaxStatementsBufferSize                                     { get; }
        IDumpingStorage         GetNewDumpingStorage                                        ( StatementClass statementsClass );
        IDumpingStorage         GetNewDumpingStorage                                        ( StatementClass statementsClass, string storageName );

    }

}
