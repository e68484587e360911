/*
 * Provides one shared logger that writes INFO lines to the engine's GenericLog. Each line starts
 * with the local time (month, day, year, 24-hour clock), then the level and the source in
 * brackets.
 */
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
            // The elapsed time is appended to the message, so "done" with 42 becomes "done (42
            // ms)".
            Info(message + " (" + elapsedMilliseconds + " ms)", source);
        }
    }
}
