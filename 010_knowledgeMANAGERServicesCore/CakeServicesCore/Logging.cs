using System;
using Cake.Engine;

namespace Cake.Services.Core.Logging
{
    /// <summary>The service's logger: writes to the engine log.</summary>
    public class LoggerManager
    {
        public static LoggerManager Instance { get; } = new LoggerManager();

        public void Info(string message, string source)
        {
            GenericLog.GetInstance().WriteEntry(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " INFO [" + source + "] " + message);
        }

        public void Info(string message, string source, long elapsedMilliseconds)
        {
            Info(message + " (" + elapsedMilliseconds + " ms)", source);
        }
    }
}

namespace Cake.Utilities
{
    /// <summary>Log of the V15 layer: entries go to the engine log.</summary>
    public class LogV15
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
