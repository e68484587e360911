// Stand-in for the maker's core log (Core.Logging.CoreLog): entries appended to Log/CoreLog.txt
// beside the program. Written from the callers (008, 021).
using System;
using System.IO;

namespace Core.Logging
{
    public class CoreLog
    {
        private static readonly CoreLog instance = new CoreLog();
        private static readonly object fileLock = new object();

        public static string LogFilePath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "CoreLog.txt");

        public static CoreLog GetInstance()
        {
            return instance;
        }

        public void WriteEntry(string entry)
        {
            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " " + entry + Environment.NewLine);
            }
        }

        public void WriteException(Exception exception)
        {
            WriteEntry("ERROR " + exception);
        }
    }
}
