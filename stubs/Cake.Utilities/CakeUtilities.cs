// Stand-in for the maker's utilities library (assembly Cake.Utilities): the V15 log, the CAKE
// database connection data and its connection types, as the web service (015) and the integrity
// tests (009) call them. Written from the callers.
using System;
using Cake.Engine;

namespace Cake.Utilities
{
    /// <summary>Log of the V15 layer: entries go to the engine log.</summary>
    public partial class LogV15
    {
        private static readonly LogV15 instance = new LogV15();

        public static LogV15 GetInstance()
        {
            return instance;
        }

        public void WriteException(Exception exception)
        {
            GenericLog.GetInstance().WriteException(exception);
        }
    }

    /// <summary>Where and how to reach the CAKE database.</summary>
    public class CAKEConnectionData
    {
        public Cake.ConnectionFactory.Enums.CAKEDBConnectionType ConnectionType { get; set; }
        public string Server { get; set; }
        public string DataBase { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool UseWindowsAuthentication { get; set; }
    }
}

namespace Cake.ConnectionFactory.Enums
{
    public enum CAKEDBConnectionType
    {
        SqlServer,
        Oracle
    }
}
