// Stand-in for the maker's Cake.ConnectionFactory: the database connection types (with the older
// names the callers still use for the same types) and the connection test, which opens a real
// connection of the type: MySQL through MySqlConnector, SQL Server through System.Data.SqlClient,
// Access and SQL Server OLE DB through System.Data.OleDb (Windows only), Oracle through
// System.Data.OracleClient (it needs the Oracle client library). No WPF type is used here.
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;
using MySqlConnector;

namespace Cake.ConnectionFactory.Enums
{
    public enum CAKEDBConnectionType
    {
        Access = 0,
        OleDbAccess95 = Access,
        SQLServerOleDB = 1,
        OleDbSqlServer = SQLServerOleDB,
        SQLServerNative = 2,
        SqlServerNative = SQLServerNative,
        SqlServer = SQLServerNative,
        MySQL = 3,
        Oracle = 4
    }
}

namespace Cake.ConnectionFactory
{
    using Cake.ConnectionFactory.Enums;

    public static class ConnectionTester
    {
        /// <summary>Opens and closes a connection with the given parameters; false with the reason when it fails.</summary>
        public static bool TestConnection(CAKEDBConnectionType type, string server, string dbName, string userName, string plainPassword, bool useWindowsAuthentication, string securityInformation, ref string errorMessage)
        {
            try
            {
                using (DbConnection connection = CreateConnection(type, server, dbName, userName, plainPassword, useWindowsAuthentication, securityInformation))
                {
                    connection.Open();
                    connection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        private static DbConnection CreateConnection(CAKEDBConnectionType type, string server, string dbName, string userName, string plainPassword, bool useWindowsAuthentication, string securityInformation)
        {
            switch (type)
            {
                case CAKEDBConnectionType.MySQL:
                    return new MySqlConnection(new MySqlConnectionStringBuilder
                    {
                        Server = server,
                        Database = dbName,
                        UserID = userName,
                        Password = plainPassword
                    }.ConnectionString);
                case CAKEDBConnectionType.SQLServerNative:
                    var sql = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = dbName, IntegratedSecurity = useWindowsAuthentication };
                    if (!useWindowsAuthentication)
                    {
                        sql.UserID = userName;
                        sql.Password = plainPassword;
                    }
                    return new SqlConnection(sql.ConnectionString);
                case CAKEDBConnectionType.SQLServerOleDB:
                    var oleDbSql = new OleDbConnectionStringBuilder { Provider = "SQLOLEDB", DataSource = server };
                    oleDbSql["Initial Catalog"] = dbName;
                    if (useWindowsAuthentication)
                    {
                        oleDbSql["Integrated Security"] = "SSPI";
                    }
                    else
                    {
                        oleDbSql["User ID"] = userName;
                        oleDbSql["Password"] = plainPassword;
                    }
                    return new OleDbConnection(oleDbSql.ConnectionString);
                case CAKEDBConnectionType.Oracle:
                    return new OracleConnection(new OracleConnectionStringBuilder { DataSource = server, IntegratedSecurity = useWindowsAuthentication, UserID = userName ?? string.Empty, Password = plainPassword ?? string.Empty }.ConnectionString);
                default:
                    var access = new OleDbConnectionStringBuilder { Provider = "Microsoft.Jet.OLEDB.4.0", DataSource = dbName };
                    if (!string.IsNullOrEmpty(securityInformation))
                    {
                        access["Jet OLEDB:System Database"] = securityInformation;
                    }
                    if (!useWindowsAuthentication && !string.IsNullOrEmpty(userName))
                    {
                        access["User ID"] = userName;
                        access["Password"] = plainPassword;
                    }
                    return new OleDbConnection(access.ConnectionString);
            }
        }
    }
}
