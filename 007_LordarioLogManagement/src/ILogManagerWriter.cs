/*
 * Records one log entry per call; the added and deleted text are optional.
 */
using System;

namespace Lordario.LogManagement
{
    public interface ILogManagerWriter
    {
        void WriteLog(string dbName, string userName, Guid processId, string action, string added = null, string deleted = null);
    }
}
