/*
 * A per-session WCF service that runs ADO.NET work on MySQL for remote callers. Connections,
 * commands, transactions and parameters live in four guid-keyed dictionaries: a caller creates an
 * object, gets its guid back, and names it in later calls. NewCommand binds each command to a
 * transaction's connection, the given connection or a new one, and writes the guid it chose back
 * through its ref argument. Helpers that open a connection of their own release it through
 * EnsureClosingAndDisposingConnection, which also drops the commands and transactions on that
 * connection. Dispose releases every connection still registered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using Cake.ConnectionFactory.Proxy.Library.Log;
using Cake.ConnectionFactory.Proxy.Library.Service;
using Cake.ConnectionFactory.Proxy.Library.Service.DataModel;
using MySqlConnector;

namespace Cake.ConnectionFactory.Proxy.Library
{
    /// <summary>
    /// Remote ADO.NET executor: runs the callers' connections, commands, transactions and
    /// parameters, each known to the caller by a guid, against the database that the proxy
    /// settings name. One instance serves one session.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class CakeProxy : ICakeProxy, IDisposable
    {
        /// <summary>
        /// Command timeout in seconds, used by every command the proxy builds for itself and by
        /// commands CommandFor creates.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 30;

        /// <summary>
        /// Rows per INSERT in the bulk inserts; 1200 rows go out as statements of 500, 500 and 200
        /// rows.
        /// </summary>
        private const int ROWS_PER_STATEMENT = 500;

        /// <summary>
        /// Compared without regard to case with the configured DbType; any other type makes
        /// CreateConnection throw.
        /// </summary>
        private const string MYSQL = "MySQL";

        /// <summary>
        /// Static, so it is shared by every session; while it is null, ValidateCertificate refuses
        /// every certificate.
        /// </summary>
        public static CustomCertificateValidator CustomCertificateValidator { get; set; }

        /// <summary>
        /// Connections by guid. An entry leaves only through EnsureClosingAndDisposingConnection,
        /// which Dispose also calls for each remaining key.
        /// </summary>
        private readonly ConcurrentDictionary<string, MySqlConnection> _connections = new ConcurrentDictionary<string, MySqlConnection>();

        /// <summary>
        /// Commands by guid. Each holds a reference to a registered connection and is dropped by
        /// EnsureDisposeCommand or when that connection is released.
        /// </summary>
        private readonly ConcurrentDictionary<string, MySqlCommand> _commands = new ConcurrentDictionary<string, MySqlCommand>();

        private readonly ConcurrentDictionary<string, MySqlTransaction> _transactions = new ConcurrentDictionary<string, MySqlTransaction>();

        /// <summary>
        /// Parameters by guid, so that one parameter can be moved between commands with
        /// AddParameterToCommand and RemoveParameterFromCommand.
        /// </summary>
        private readonly ConcurrentDictionary<string, MySqlParameter> _parameters = new ConcurrentDictionary<string, MySqlParameter>();

        /// <summary>
        /// Kept per session, because WCF creates one instance per session.
        /// </summary>
        private string _message;

        /// <summary>
        /// Null until SetUseWindowsAuthentication is called; after that it overrides the settings
        /// file for this session.
        /// </summary>
        private bool? _useWindowsAuthentication;

        #region Information

        public string HelloWorld()
        {
            return "Hello World";
        }

        public void SetMessage(string newMessage)
        {
            _message = newMessage;
        }

        public string GetMessage()
        {
            return _message;
        }

        public long SelectCountTerms()
        {
            // Runs on a connection of its own, which ScalarOnNewConnection closes and disposes
            // afterwards.
            return Convert.ToInt64(ScalarOnNewConnection("SELECT COUNT(*) FROM Terms"));
        }

        public DataTable ReturnBigDataTable()
        {
            // Both guids start null, so ExecuteLoadDataTable creates and registers a new
            // connection and command and writes their guids back.
            string connectionGuid = null;
            string commandGuid = null;
            bool notMigrated;
            try
            {
                return ExecuteLoadDataTable("SELECT * FROM information_schema.COLUMNS", ref connectionGuid, ref commandGuid, null, out notMigrated);
            }
            finally
            {
                // Releasing the connection also disposes the command registered on it, so nothing
                // from this call stays in the dictionaries.
                EnsureClosingAndDisposingConnection(connectionGuid);
            }
        }

        public bool GetWorkAlwaysWithoutBulks()
        {
            return false;
        }

        public bool GetUseWindowsAuthentication()
        {
            bool value;
            // The session override wins. Otherwise the settings string is parsed: "true" in any
            // case gives true, while null or unparsable text gives false.
            return _useWindowsAuthentication ?? (bool.TryParse(ProxySettings.Instance.DatabaseSettings.UseWindowsAuthentication, out value) && value);
        }

        public void SetUseWindowsAuthentication(bool value)
        {
            _useWindowsAuthentication = value;
        }

        /// <summary>
        /// Last change of the database structure: the newest table creation.
        /// </summary>
        public string GetLastSchemaInsertUpdateDeleteDate_Command()
        {
            // MAX over every table of the current database; it is NULL when no table has a value,
            // which reaches the caller as null.
            return "SELECT MAX(CREATE_TIME) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()";
        }

        /// <summary>
        /// Last change of the database content: the newest table update.
        /// </summary>
        public string GetLastVocabularyInsertUpdateDeleteDate_Command()
        {
            return "SELECT MAX(UPDATE_TIME) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()";
        }

        public string GetIdentitySQLCommand()
        {
            // LAST_INSERT_ID is kept per connection, so this must run on the same connection as
            // the INSERT; InsertBulk_3 and InsertElementReturningID reuse the insert command for
            // this reason.
            return "SELECT LAST_INSERT_ID()";
        }

        public DateTime? GetLastSchemaInsertUpdateDeleteDate()
        {
            // ScalarOnNewConnection turns DBNull into null; the as-cast also gives null for a
            // result that is not a DateTime.
            return ScalarOnNewConnection(GetLastSchemaInsertUpdateDeleteDate_Command()) as DateTime?;
        }

        public DateTime? GetLastVocabularyInsertUpdateDeleteDate()
        {
            return ScalarOnNewConnection(GetLastVocabularyInsertUpdateDeleteDate_Command()) as DateTime?;
        }

        /// <summary>
        /// MySQL runs the query as it is given.
        /// </summary>
        public string GetSelectAllDirectoriesWithoutChildrenCommand(string sql)
        {
            return sql;
        }

        public long MaxBulkInsertStatementLengthInBytes()
        {
            // The server's packet limit in bytes, which caps the length of a single bulk INSERT
            // statement.
            return Convert.ToInt64(ScalarOnNewConnection("SELECT @@max_allowed_packet"));
        }

        public bool SupportsBulkInsert()
        {
            return true;
        }

        #endregion

        #region Connections and transactions

        public string CreateConnection()
        {
            // The connection is only built here, not opened. OpenIfClosed opens it when a command
            // or transaction first needs it.
            DatabaseSettings settings = ProxySettings.Instance.DatabaseSettings;
            if (!string.Equals(settings.DbType, MYSQL, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException(string.Format("Database type {0} is not served by this proxy.", settings.DbType));
            }
            var builder = new MySqlConnectionStringBuilder
            {
                Server = settings.DbServer,
                Database = settings.DbName,
                UserID = settings.DbUser,
                Password = settings.DbPassword
            };
            return Add(_connections, new MySqlConnection(builder.ConnectionString));
        }

        public ConnectionState OpenConnection(string connectionGuid)
        {
            MySqlConnection connection = Get(_connections, connectionGuid);
            // Opening is skipped when the connection is already open, so repeated calls are
            // harmless.
            OpenIfClosed(connection);
            return connection.State;
        }

        public ConnectionState CloseConnection(string connectionGuid)
        {
            MySqlConnection connection = Get(_connections, connectionGuid);
            // The connection stays registered after Close, so a later OpenConnection or command
            // can reopen it.
            connection.Close();
            return connection.State;
        }

        public string BeginTransaction(string connectionGuid, IsolationLevel isolationLevel)
        {
            MySqlConnection connection = Get(_connections, connectionGuid);
            // A transaction can only begin on an open connection, so the connection is opened
            // first if needed.
            OpenIfClosed(connection);
            return Add(_transactions, connection.BeginTransaction(isolationLevel));
        }

        public void CommitTransaction(string transactionGuid)
        {
            // The transaction stays registered after Commit or Rollback until
            // EnsureClosingAndDisposingTransaction runs or its connection is released.
            Get(_transactions, transactionGuid).Commit();
        }

        public void RollbackTransaction(string transactionGuid)
        {
            Get(_transactions, transactionGuid).Rollback();
        }

        public bool EnsureClosingAndDisposingConnection(string connectionGuid)
        {
            MySqlConnection connection;
            // An empty or unknown guid counts as success, so releasing twice does no harm.
            // TryRemove takes the entry out before anything else can fail.
            if (string.IsNullOrEmpty(connectionGuid) || !_connections.TryRemove(connectionGuid, out connection))
                return true;
            // ToList takes a snapshot, because the loop removes entries from the dictionary it
            // reads.
            foreach (var pair in _commands.Where(o => o.Value.Connection == connection).ToList())
                EnsureDisposeCommand(pair.Key);
            foreach (var pair in _transactions.Where(o => o.Value.Connection == connection).ToList())
                EnsureClosingAndDisposingTransaction(pair.Key);
            try
            {
                // A failure is logged and gives false; the connection has already left the
                // dictionary either way.
                connection.Close();
                connection.Dispose();
                return true;
            }
            catch (Exception exception)
            {
                ProxyLog.WriteException(exception);
                return false;
            }
        }

        public bool EnsureClosingAndDisposingTransaction(string transactionGuid)
        {
            MySqlTransaction transaction;
            // An empty or unknown guid counts as success, as with connections.
            if (string.IsNullOrEmpty(transactionGuid) || !_transactions.TryRemove(transactionGuid, out transaction))
                return true;
            try
            {
                transaction.Dispose();
                return true;
            }
            catch (Exception exception)
            {
                ProxyLog.WriteException(exception);
                return false;
            }
        }

        public void Dispose()
        {
            // A snapshot of the keys, because each release removes its own key.
            foreach (string connectionGuid in _connections.Keys.ToList())
                EnsureClosingAndDisposingConnection(connectionGuid);
        }

        #endregion

        #region Commands

        public string CreateCommand(ref string connectionGuid, ref string sql, int timeOut)
        {
            // When connectionGuid is empty, NewCommand creates a connection and returns its guid
            // to the caller through the ref argument.
            return Add(_commands, NewCommand(sql, ref connectionGuid, null, timeOut));
        }

        public string CreateCommandWithParameters(ref string sql, ref DbParameterStructure[] parameters, int timeOut, string transactionGuid, ref string connectionGuid)
        {
            string commandGuid = Add(_commands, NewCommand(sql, ref connectionGuid, transactionGuid, timeOut));
            // A null parameter array leaves the command without parameters.
            if (parameters != null)
                CreateCommandParametersAndAddToCommand(ref parameters, ref commandGuid);
            return commandGuid;
        }

        public void UpdateCommand(string connectionGuid, string commandGuid, string transactionGuid, string commandText, int commandTimeout, CommandType commandType, UpdateRowSource updatedRowSource, ParameterDirection[] directions)
        {
            MySqlCommand command = Get(_commands, commandGuid);
            // An empty connection guid keeps the command's current connection, but an empty
            // transaction guid clears its transaction.
            if (!string.IsNullOrEmpty(connectionGuid))
                command.Connection = Get(_connections, connectionGuid);
            command.Transaction = string.IsNullOrEmpty(transactionGuid) ? null : Get(_transactions, transactionGuid);
            command.CommandText = commandText;
            command.CommandTimeout = commandTimeout;
            command.CommandType = commandType;
            command.UpdatedRowSource = updatedRowSource;
            if (directions != null)
            {
                // Directions are matched by position, and extra entries on either side are
                // ignored. With 3 directions and 2 parameters, only parameters 0 and 1 change.
                for (int i = 0; i < directions.Length && i < command.Parameters.Count; i++)
                    command.Parameters[i].Direction = directions[i];
            }
        }

        public DataTable ExecuteLoadDataTable(string sql, ref string connectionGuid, ref string commandGuid, string transactionGuid, out bool exceptionInCaseOfNotMigratedDb)
        {
            exceptionInCaseOfNotMigratedDb = false;
            // CommandFor reuses the command named by commandGuid, or creates and registers a new
            // one and writes its guid back.
            MySqlCommand command = CommandFor(sql, ref connectionGuid, ref commandGuid, transactionGuid);
            try
            {
                // The connection is left open after the call; the caller releases it with
                // EnsureClosingAndDisposingConnection.
                OpenIfClosed(command.Connection);
                var table = new DataTable("Table");
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
            catch (MySqlException exception) when (exception.ErrorCode == MySqlErrorCode.NoSuchTable || exception.ErrorCode == MySqlErrorCode.BadFieldError)
            {
                // The query names a table or column that this database does not have yet.
                ProxyLog.WriteException(exception);
                // Only these two MySQL errors become a null table with the flag set. Any other
                // exception reaches the caller.
                exceptionInCaseOfNotMigratedDb = true;
                return null;
            }
        }

        public object ExecuteLoadScalar(string sql, ref string connectionGuid, ref string commandGuid, string transactionGuid)
        {
            MySqlCommand command = CommandFor(sql, ref connectionGuid, ref commandGuid, transactionGuid);
            OpenIfClosed(command.Connection);
            object result = command.ExecuteScalar();
            // SQL NULL reaches the caller as null rather than DBNull.
            return result is DBNull ? null : result;
        }

        public int ExecuteNonQuery(string commandGuid)
        {
            // Runs the registered command as CreateCommand, UpdateCommand and the parameter calls
            // have prepared it.
            MySqlCommand command = Get(_commands, commandGuid);
            OpenIfClosed(command.Connection);
            return command.ExecuteNonQuery();
        }

        public bool EnsureDisposeCommand(string commandGuid)
        {
            MySqlCommand command;
            // Gives true whether or not the guid was known.
            if (!string.IsNullOrEmpty(commandGuid) && _commands.TryRemove(commandGuid, out command))
                command.Dispose();
            return true;
        }

        /// <summary>
        /// Runs sql once for each row of parameters and answers the rows affected. A fault
        /// tolerant run goes on past a row that fails.
        /// </summary>
        public int ABMDataTableToDB(string sql, bool faultTolerant, DbParameterStructure[][] dataTable, bool destroyConnection, int timeout, string transactionGuid)
        {
            // Nothing from this call is registered except the connection NewCommand makes. Without
            // a transaction, connectionGuid starts null, so each call opens a new connection.
            int result = 0;
            string connectionGuid = null;
            MySqlCommand command = NewCommand(sql, ref connectionGuid, transactionGuid, timeout);
            try
            {
                OpenIfClosed(command.Connection);
                foreach (DbParameterStructure[] row in dataTable)
                {
                    // Each row brings its full parameter set, so the previous row's parameters are
                    // cleared first.
                    command.Parameters.Clear();
                    foreach (DbParameterStructure structure in row)
                        command.Parameters.Add(NewParameter(structure));
                    try
                    {
                        // Affected rows are summed across all rows; three rows affecting 1, 0 and
                        // 1 give 2.
                        result += command.ExecuteNonQuery();
                    }
                    catch (MySqlException exception) when (faultTolerant)
                    {
                        // In a fault-tolerant run, a failing row is logged and adds nothing.
                        // Otherwise the filter does not match, the exception propagates, and
                        // finally still runs.
                        ProxyLog.WriteException(exception);
                    }
                }
            }
            finally
            {
                command.Dispose();
                // Inside a transaction the connection must stay open for the commit, so it is
                // released only without one. When destroyConnection is false, it stays in the
                // dictionary until Dispose.
                if (destroyConnection && string.IsNullOrEmpty(transactionGuid))
                    EnsureClosingAndDisposingConnection(connectionGuid);
            }
            return result;
        }

        #endregion

        #region Parameters

        public bool CreateCommandParametersAndAddToCommandAndCheckParameters(ref DbParameterStructure[] parameterStructures, ref string commandGuid, ref string newSql)
        {
            // The && only lets CheckParameters run after the parameters are added, since the add
            // always returns true.
            return CreateCommandParametersAndAddToCommand(ref parameterStructures, ref commandGuid) && CheckParameters(commandGuid, ref newSql);
        }

        public bool CreateOrUpdateCommandParametersAndAddToCommandAndCheckParameters(ref DbParameterStructure[] parameterStructures, ref string commandGuid, ref string newSql)
        {
            MySqlCommand command = Get(_commands, commandGuid);
            foreach (DbParameterStructure structure in parameterStructures)
            {
                // A match by name updates the existing parameter in place instead of adding a
                // second one with the same name.
                if (command.Parameters.Contains(structure.Name))
                {
                    MySqlParameter parameter = command.Parameters[structure.Name];
                    parameter.DbType = structure.DbType;
                    parameter.Value = structure.Value ?? DBNull.Value;
                    // Reuses the parameter's guid when it is already registered, otherwise
                    // registers it, so the structure always gets a guid.
                    structure.ParameterGuid = _parameters.FirstOrDefault(o => o.Value == parameter).Key ?? Add(_parameters, parameter);
                }
                else
                {
                    MySqlParameter parameter = NewParameter(structure);
                    structure.ParameterGuid = Add(_parameters, parameter);
                    command.Parameters.Add(parameter);
                }
                structure.Added = true;
            }
            return CheckParameters(commandGuid, ref newSql);
        }

        public bool CreateCommandParametersAndAddToCommand(ref DbParameterStructure[] parameterStructures, ref string commandGuid)
        {
            MySqlCommand command = Get(_commands, commandGuid);
            foreach (DbParameterStructure structure in parameterStructures)
            {
                // Each structure always gets a new parameter; a name already on the command is not
                // checked for.
                MySqlParameter parameter = NewParameter(structure);
                structure.ParameterGuid = Add(_parameters, parameter);
                command.Parameters.Add(parameter);
                structure.Added = true;
            }
            return true;
        }

        public bool RemoveParameterFromCommand(string commandGuid, string parameterGuid)
        {
            MySqlCommand command = Get(_commands, commandGuid);
            MySqlParameter parameter = Get(_parameters, parameterGuid);
            // Gives false rather than throwing when the parameter is registered but not on this
            // command; unknown guids still throw in Get.
            if (!command.Parameters.Contains(parameter))
                return false;
            command.Parameters.Remove(parameter);
            return true;
        }

        public bool AddParameterToCommand(string commandGuid, string parameterGuid)
        {
            // Both guids must be registered, or Get throws ArgumentException.
            Get(_commands, commandGuid).Parameters.Add(Get(_parameters, parameterGuid));
            return true;
        }

        public bool AddWithValue(string commandGuid, string name, object value)
        {
            // The parameter is not registered in _parameters, so it has no guid to move or remove
            // it by later.
            Get(_commands, commandGuid).Parameters.AddWithValue(name, value ?? DBNull.Value);
            return true;
        }

        public string CreateCommandParameter(string name, object value, DbType type)
        {
            // The parameter is registered but attached to no command until AddParameterToCommand.
            return Add(_parameters, NewParameter(new DbParameterStructure { Name = name, Value = value, DbType = type }));
        }

        /// <summary>
        /// True when every parameter of the command is named in its text; newSql gets the text
        /// the command runs (MySQL takes named parameters as written).
        /// </summary>
        public bool CheckParameters(string commandGuid, ref string newSql)
        {
            MySqlCommand command = Get(_commands, commandGuid);
            newSql = command.CommandText;
            string text = command.CommandText ?? string.Empty;
            // A missing "@" is added before the search, so parameter "id" is looked for as "@id".
            // This is a substring test, so "@id" is also found inside "@idx".
            return command.Parameters.Cast<MySqlParameter>().All(o => text.Contains(o.ParameterName.StartsWith("@") ? o.ParameterName : "@" + o.ParameterName));
        }

        #endregion

        #region Tables and bulks

        /// <summary>
        /// Creates tableName with the structure of the table typeName.
        /// </summary>
        public bool CreateTable(ref string connectionGuid, string tableName, string typeName)
        {
            // Backtick quoting keeps the names as identifiers. If the caller passes no connection,
            // NonQuery creates one and hands its guid back, and the caller then owns it.
            NonQuery(ref connectionGuid, string.Format("CREATE TABLE {0} LIKE {1}", Quote(tableName), Quote(typeName)));
            return ExistsTable(ref connectionGuid, tableName);
        }

        public bool DropTable(ref string connectionGuid, string tableName)
        {
            // True when the table no longer exists after the drop.
            NonQuery(ref connectionGuid, "DROP TABLE " + Quote(tableName));
            return !ExistsTable(ref connectionGuid, tableName);
        }

        public bool ExistsTable(ref string connectionGuid, string tableName)
        {
            // The table name is passed as a parameter and counted only in the current database.
            // This command is disposed here, but its connection stays open.
            using (MySqlCommand command = NewCommand("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName", ref connectionGuid, null, DEFAULT_TIMEOUT))
            {
                command.Parameters.AddWithValue("@tableName", tableName);
                OpenIfClosed(command.Connection);
                return Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Inserts the rows of data with one statement per block of rows: command (an INSERT up to
        /// its VALUES keyword) followed by bulkInsertFormatPart for each row, where {i} stands for
        /// the value of column i. MySQL always takes bulks, so nonBulkInsertFormatPart is not used.
        /// </summary>
        public bool InsertBulk_1(string command, DataTable data, string nonBulkInsertFormatPart, string bulkInsertFormatPart, string connection = null, string transaction = null)
        {
            string connectionGuid = connection;
            using (MySqlCommand insert = NewCommand(string.Empty, ref connectionGuid, transaction, DEFAULT_TIMEOUT))
            {
                OpenIfClosed(insert.Connection);
                // An empty table runs no statement at all.
                for (int first = 0; first < data.Rows.Count; first += ROWS_PER_STATEMENT)
                {
                    var rows = new List<string>();
                    for (int row = first; row < data.Rows.Count && row < first + ROWS_PER_STATEMENT; row++)
                        rows.Add(string.Format(bulkInsertFormatPart, AddRowParameters(insert, data.Rows[row], data.Columns.Cast<DataColumn>())));
                    insert.CommandText = command + string.Join(",", rows);
                    insert.ExecuteNonQuery();
                    // Clearing the parameters restarts the numbering at @p0 for the next block.
                    insert.Parameters.Clear();
                }
            }
            // The connection is released only when this call created it; a caller's connection, or
            // one that holds a transaction, stays open.
            if (string.IsNullOrEmpty(connection) && string.IsNullOrEmpty(transaction))
                EnsureClosingAndDisposingConnection(connectionGuid);
            return true;
        }

        /// <summary>
        /// Inserts the rows of data into the table of the same name, by column name. With an
        /// auto-incremental key (the AutoIncrement column, else the first) the key is left to the
        /// database and the keys it gave are written back into data.
        /// </summary>
        public bool InsertBulk_3(ref DataTable data, bool hasAutoIncremental, string connection = null, string transaction = null)
        {
            // Picks the AutoIncrement column, or column 0 when none is marked. It is left out of
            // the column list so the database assigns its values.
            DataColumn identity = hasAutoIncremental ? data.Columns.Cast<DataColumn>().FirstOrDefault(o => o.AutoIncrement) ?? data.Columns[0] : null;
            List<DataColumn> columns = data.Columns.Cast<DataColumn>().Where(o => o != identity).ToList();
            string head = string.Format("INSERT INTO {0} ({1}) VALUES ", Quote(data.TableName), string.Join(",", columns.Select(o => Quote(o.ColumnName))));
            string connectionGuid = connection;
            using (MySqlCommand insert = NewCommand(string.Empty, ref connectionGuid, transaction, DEFAULT_TIMEOUT))
            {
                OpenIfClosed(insert.Connection);
                for (int first = 0; first < data.Rows.Count; first += ROWS_PER_STATEMENT)
                {
                    var rows = new List<string>();
                    int row;
                    // row is declared outside the loop because, after the loop, it marks the end
                    // of the block for the key write-back below.
                    for (row = first; row < data.Rows.Count && row < first + ROWS_PER_STATEMENT; row++)
                        rows.Add("(" + string.Join(",", AddRowParameters(insert, data.Rows[row], columns)) + ")");
                    insert.CommandText = head + string.Join(",", rows);
                    insert.ExecuteNonQuery();
                    insert.Parameters.Clear();
                    if (identity != null)
                    {
                        // A multi-row INSERT gives consecutive keys from LAST_INSERT_ID() on.
                        insert.CommandText = GetIdentitySQLCommand();
                        long firstId = Convert.ToInt64(insert.ExecuteScalar());
                        for (int i = first; i < row; i++)
                            data.Rows[i][identity] = Convert.ChangeType(firstId + i - first, identity.DataType);
                    }
                }
            }
            // Same ownership rule as InsertBulk_1: only a connection made here without a
            // transaction is released.
            if (string.IsNullOrEmpty(connection) && string.IsNullOrEmpty(transaction))
                EnsureClosingAndDisposingConnection(connectionGuid);
            return true;
        }

        public bool InsertElementReturningID(ref string command, ref int id, string transaction = null)
        {
            string connectionGuid = null;
            using (MySqlCommand insert = NewCommand(command, ref connectionGuid, transaction, DEFAULT_TIMEOUT))
            {
                OpenIfClosed(insert.Connection);
                insert.ExecuteNonQuery();
                // Reusing the same command keeps the same connection, so LAST_INSERT_ID sees this
                // INSERT. Convert.ToInt32 throws OverflowException for a key above Int32.MaxValue.
                insert.CommandText = GetIdentitySQLCommand();
                id = Convert.ToInt32(insert.ExecuteScalar());
            }
            // A new connection is always made without a transaction; inside a transaction it is
            // left open.
            if (string.IsNullOrEmpty(transaction))
                EnsureClosingAndDisposingConnection(connectionGuid);
            return true;
        }

        /// <summary>
        /// Raises the server's packet limit to MySQL's maximum (1 GB); false when the user may not.
        /// </summary>
        public bool Set_Max_Allowed_Packet_ToMaximum(string connectionGuid = null, string transactionGuid = null)
        {
            // Decided before NewCommand fills connectionGuid, so it records whether the caller
            // supplied a connection.
            bool ownConnection = string.IsNullOrEmpty(connectionGuid) && string.IsNullOrEmpty(transactionGuid);
            try
            {
                // SET GLOBAL needs a server privilege; when it is missing, the MySqlException is
                // logged and the call gives false.
                using (MySqlCommand command = NewCommand("SET GLOBAL max_allowed_packet = 1073741824", ref connectionGuid, transactionGuid, DEFAULT_TIMEOUT))
                {
                    OpenIfClosed(command.Connection);
                    command.ExecuteNonQuery();
                }
                return true;
            }
            catch (MySqlException exception)
            {
                ProxyLog.WriteException(exception);
                return false;
            }
            finally
            {
                // Only the connection this call created is released, on success and failure alike.
                if (ownConnection)
                    EnsureClosingAndDisposingConnection(connectionGuid);
            }
        }

        #endregion

        public bool ValidateCertificate(X509Certificate2 certificate)
        {
            // Starts as false, so no validator, or any exception from Validate, means the
            // certificate is refused, and the exception is logged.
            bool result = false;
            try
            {
                if (CustomCertificateValidator != null)
                {
                    CustomCertificateValidator.Validate(certificate);
                    result = true;
                }
            }
            catch (Exception exception)
            {
                ProxyLog.WriteException(exception);
            }
            return result;
        }

        #region Helpers

        private static string Add<T>(ConcurrentDictionary<string, T> items, T item)
        {
            // Each item gets a new random guid, which is the only handle the caller receives.
            string guid = Guid.NewGuid().ToString();
            items[guid] = item;
            return guid;
        }

        private static T Get<T>(ConcurrentDictionary<string, T> items, string guid)
        {
            T item;
            // A null or unknown guid throws ArgumentException naming the type, such as "Unknown
            // MySqlCommand …".
            if (guid == null || !items.TryGetValue(guid, out item))
                throw new ArgumentException(string.Format("Unknown {0} {1}.", typeof(T).Name, guid));
            return item;
        }

        private static void OpenIfClosed(MySqlConnection connection)
        {
            // Any state other than Open leads to an Open call.
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }

        private static string Quote(string name)
        {
            // Embedded backticks are doubled, so a`b becomes `a``b`.
            return "`" + name.Replace("`", "``") + "`";
        }

        private static MySqlParameter NewParameter(DbParameterStructure structure)
        {
            // A null value is sent as SQL NULL (DBNull).
            return new MySqlParameter { ParameterName = structure.Name, DbType = structure.DbType, Value = structure.Value ?? DBNull.Value };
        }

        private static object[] AddRowParameters(MySqlCommand command, DataRow row, IEnumerable<DataColumn> columns)
        {
            return columns.Select(column =>
            {
                // Names follow the command's current parameter count, so they stay unique within a
                // statement as long as the parameters are cleared between statements.
                string name = "@p" + command.Parameters.Count;
                command.Parameters.AddWithValue(name, row[column]);
                return (object)name;
            }).ToArray();
        }

        /// <summary>
        /// A command on the transaction's connection, else on the given connection, else on a new one.
        /// </summary>
        private MySqlCommand NewCommand(string sql, ref string connectionGuid, string transactionGuid, int timeOut)
        {
            // A transaction's connection wins over the given guid. Its guid is found by reference
            // in _connections, and First throws if that connection is not registered.
            MySqlTransaction transaction = string.IsNullOrEmpty(transactionGuid) ? null : Get(_transactions, transactionGuid);
            if (transaction != null)
                connectionGuid = _connections.First(o => o.Value == transaction.Connection).Key;
            else if (string.IsNullOrEmpty(connectionGuid))
                connectionGuid = CreateConnection();
            // Get throws when a caller-supplied connection guid is unknown.
            return new MySqlCommand(sql, Get(_connections, connectionGuid), transaction) { CommandTimeout = timeOut };
        }

        private MySqlCommand CommandFor(string sql, ref string connectionGuid, ref string commandGuid, string transactionGuid)
        {
            if (string.IsNullOrEmpty(commandGuid))
            {
                // The new command is registered and its guid goes back to the caller, who can pass
                // it again to reuse the command.
                commandGuid = Add(_commands, NewCommand(sql, ref connectionGuid, transactionGuid, DEFAULT_TIMEOUT));
                return _commands[commandGuid];
            }
            MySqlCommand command = Get(_commands, commandGuid);
            // Empty sql keeps the command's existing text, so a prepared command can be run again
            // unchanged.
            if (!string.IsNullOrEmpty(sql))
                command.CommandText = sql;
            if (!string.IsNullOrEmpty(transactionGuid))
            {
                command.Transaction = Get(_transactions, transactionGuid);
                // The command moves to the transaction's connection, because a transaction on
                // another connection would be rejected.
                command.Connection = command.Transaction.Connection;
            }
            return command;
        }

        private void NonQuery(ref string connectionGuid, string sql)
        {
            // Only the command is disposed; the connection stays registered under connectionGuid
            // for the caller.
            using (MySqlCommand command = NewCommand(sql, ref connectionGuid, null, DEFAULT_TIMEOUT))
            {
                OpenIfClosed(command.Connection);
                command.ExecuteNonQuery();
            }
        }

        private object ScalarOnNewConnection(string sql)
        {
            string connectionGuid = null;
            try
            {
                using (MySqlCommand command = NewCommand(sql, ref connectionGuid, null, DEFAULT_TIMEOUT))
                {
                    OpenIfClosed(command.Connection);
                    object result = command.ExecuteScalar();
                    return result is DBNull ? null : result;
                }
            }
            finally
            {
                // The finally block releases the connection even when the query throws, so these
                // one-shot queries leave nothing registered.
                EnsureClosingAndDisposingConnection(connectionGuid);
            }
        }

        #endregion
    }
}
