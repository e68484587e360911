/*
 * Declares the session-based WCF contract through which clients run database work remotely.
 * Connections, commands, transactions and parameters are referred to by string identifiers. Calls
 * such as CreateConnection, CreateCommand, BeginTransaction and CreateCommandParameter return
 * these identifiers, and later calls pass them back in. A typical flow creates and opens a
 * connection, builds a command with parameters, executes it, then releases the command and
 * connection through the Ensure methods.
 */
using System;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Cake.ConnectionFactory.Proxy.Library.Service.DataModel;


namespace Cake.ConnectionFactory.Proxy.Library.Service
{
    /// <summary>
    /// SessionMode.Required makes WCF reject bindings without sessions, so one client's calls
    /// travel over a single session.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ICakeProxy
    {

        [OperationContract]
        string HelloWorld();

        [OperationContract]
        void SetMessage(string newMessage);

        [OperationContract]
        string GetMessage();

        [OperationContract]
        long SelectCountTerms();

        [OperationContract]
        DataTable ReturnBigDataTable();

        [OperationContract]
        bool GetWorkAlwaysWithoutBulks();

        [OperationContract]
        bool GetUseWindowsAuthentication();

        [OperationContract]
        void SetUseWindowsAuthentication(bool value);

        [OperationContract]
        string GetLastSchemaInsertUpdateDeleteDate_Command();

        [OperationContract]
        string GetLastVocabularyInsertUpdateDeleteDate_Command();

        [OperationContract]
        string GetIdentitySQLCommand();

        [OperationContract]
        DateTime? GetLastSchemaInsertUpdateDeleteDate();

        [OperationContract]
        DateTime? GetLastVocabularyInsertUpdateDeleteDate();

        [OperationContract]
        string GetSelectAllDirectoriesWithoutChildrenCommand(string sql);

        [OperationContract]
        long MaxBulkInsertStatementLengthInBytes();
        
        [OperationContract]
        bool SupportsBulkInsert();

        /// <summary>
        /// Returns the identifier that OpenConnection, CloseConnection and the command methods take
        /// as connectionGuid.
        /// </summary>
        [OperationContract]
        string CreateConnection();

        [OperationContract]
        ConnectionState OpenConnection(string connectionGuid);

        [OperationContract]
        ConnectionState CloseConnection(string connectionGuid);

        /// <summary>
        /// ref parameters travel in both directions, so the service can write back the connection
        /// identifier and the SQL text; the return value is the new command's identifier.
        /// </summary>
        [OperationContract]
        string CreateCommand(ref string connectionGuid, ref string sql, int timeOut);

        /// <summary>
        /// Parameters travel as DbParameterStructure values and are passed by ref, so changes the
        /// service makes to them reach the caller.
        /// </summary>
        [OperationContract]
        string CreateCommandWithParameters(ref string sql, ref DbParameterStructure[] parameters, int timeOut, string transactionGuid, ref string connectionGuid);

        [OperationContract]
        void UpdateCommand(string connectionGuid, string commandGuid, string transactionGuid, string commandText, int commandTimeout, CommandType commandType, UpdateRowSource updatedRowSource, ParameterDirection[] directions);
        
        /// <summary>
        /// Returns the transaction identifier that CommitTransaction, RollbackTransaction and the
        /// transactionGuid parameters take.
        /// </summary>
        [OperationContract]
        string BeginTransaction(string connectionGuid, IsolationLevel isolationLevel);

        [OperationContract]
        void CommitTransaction(string transactionGuid);

        [OperationContract]
        void RollbackTransaction(string transactionGuid);
        

        /// <summary>
        /// connectionGuid and commandGuid are ref, so identifiers created during the call come back
        /// to the caller.
        /// </summary>
        [OperationContract]
        DataTable ExecuteLoadDataTable(string sql, ref string connectionGuid, ref string commandGuid, string transactionGuid, out bool exceptionInCaseOfNotMigratedDb);

        [OperationContract]
        Object ExecuteLoadScalar(string sql, ref string connectionGuid, ref string commandGuid, string transactionGuid);

        /// <summary>
        /// Takes only a command identifier, so the command's text, parameters and connection must
        /// be set up by earlier calls.
        /// </summary>
        [OperationContract]
        int ExecuteNonQuery(string commandGuid);

        /// <summary>
        /// The Ensure methods release a service-side object by its identifier and report the
        /// outcome as a bool.
        /// </summary>
        [OperationContract]
        bool EnsureDisposeCommand(string commandGuid);

        [OperationContract]
        bool EnsureClosingAndDisposingConnection(string connectionGuid);

        [OperationContract]
        bool EnsureClosingAndDisposingTransaction(string transactionGuid);


        [OperationContract]
        bool CreateTable(ref string connectionGuid, string tableName, string typeName);

        [OperationContract]
        bool DropTable(ref string connectionGuid, string tableName);

        [OperationContract]
        bool ExistsTable(ref string connectionGuid, string tableName);

        /// <summary>
        /// dataTable is jagged: each element of the outer array is its own parameter array, applied
        /// with sql.
        /// </summary>
        [OperationContract]
        int ABMDataTableToDB(string sql, bool faultTolerant, DbParameterStructure[][] dataTable, bool destroyConnection, int timeout, string transactionGuid);

        [OperationContract]
        bool CreateCommandParametersAndAddToCommandAndCheckParameters(ref DbParameterStructure[] parameterStructures, ref string commandGuid, ref string newSql);

        [OperationContract]
        bool CreateOrUpdateCommandParametersAndAddToCommandAndCheckParameters(ref DbParameterStructure[] parameterStructures, ref string commandGuid, ref string newSql);

        [OperationContract]
        bool CreateCommandParametersAndAddToCommand(ref DbParameterStructure[] parameterStructures, ref string commandGuid);

        [OperationContract]
        bool RemoveParameterFromCommand(string commandGuid, string parameterGuid);

        [OperationContract]
        bool AddParameterToCommand(string commandGuid, string parameterGuid);

        [OperationContract]
        bool AddWithValue(string commandGuid, string name, object value);

        /// <summary>
        /// Returns an identifier for the new parameter, which AddParameterToCommand and
        /// RemoveParameterFromCommand accept.
        /// </summary>
        [OperationContract]
        string CreateCommandParameter(string name, object value, DbType type);

        /// <summary>
        /// newSql is ref, so the service can return altered SQL text.
        /// </summary>
        [OperationContract]
        bool CheckParameters(string commandGuid, ref string newSql);
        
        [OperationContract]
        bool InsertBulk_1(string command, DataTable data, string nonBulkInsertFormatPart, string bulkInsertFormatPart, string connection = null, string transaction = null);
        
        /// <summary>
        /// data is ref, so the table as the service leaves it comes back to the caller.
        /// </summary>
        [OperationContract]
        bool InsertBulk_3(ref DataTable data, bool hasAutoIncremental, string connection = null, string transaction = null);

        /// <summary>
        /// id is ref, so the service can write the inserted element's identifier back.
        /// </summary>
        [OperationContract]
        bool InsertElementReturningID(ref string command, ref int id, string transaction = null);

        [OperationContract]
        bool Set_Max_Allowed_Packet_ToMaximum(string connectionGuid = null, string transactionGuid = null);

        [OperationContract]
        bool ValidateCertificate(X509Certificate2 certificate);
    }
}
