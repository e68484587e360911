/*
 * Supplies BuffersManager with a size limit and file-backed dumping storages; the limit is only
 * stored and reported, never checked here.
 */
namespace Lordario.OntologyUploader
{
    /// <summary>
    /// Creates dumping storage saving their data in files.
    /// </summary>
    public class FileDumpingStorageFactory : IDumpingStorageFactory
    {
        #region [ Properties ]

        public long MaxStatementsBufferSize { get; private set; }

        #endregion [ Properties ]

        #region Constructors
        public FileDumpingStorageFactory(long maxStatementBufferSize)
        {
            this.MaxStatementsBufferSize = maxStatementBufferSize;
        }

        #endregion Constructors

        /// <summary>
        /// Each call gets its own file, named from the class and a new Guid.
        /// </summary>
        public IDumpingStorage GetNewDumpingStorage(StatementClass statementsClass)
        {
            return new FileDumpingStorage(statementsClass);
        }

        /// <summary>
        /// Storages given the same name share one temp file path.
        /// </summary>
        public IDumpingStorage GetNewDumpingStorage(StatementClass statementsClass, string storageName)
        {
            return new FileDumpingStorage(statementsClass, storageName);
        }
    }
}
