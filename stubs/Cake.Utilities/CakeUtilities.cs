// Stand-in for the maker's utilities library (assembly Cake.Utilities): the V15 log, the CAKE
// database connection data, as the web service (015), the integrity tests (009) and ProxyManager
// (011) call them. Written from the callers.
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

        public void WriteEntry(string entry)
        {
            lock (instance)
            {
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "LogV15.log");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                System.IO.File.AppendAllText(path, string.Format("{0:u} {1}{2}", DateTime.Now, entry, Environment.NewLine));
            }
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
