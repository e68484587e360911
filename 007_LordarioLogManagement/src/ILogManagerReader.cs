/*
 * Declares the WCF read side of the log service, where each call names a log database and returns
 * Log records: a page, a time range with an optional cap, the latest entry, or a plain
 * enumeration. Failures are sent to clients as LordarioLogManagementFault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Lordario.LogManagement
{
    [ServiceContract]
    public interface ILogManagerReader
    {
        [ServiceKnownType(typeof(DateTimeOffset))]
        [ServiceKnownType(typeof(List<Log>))]
        [ServiceKnownType(typeof(Guid))]
        [OperationContract(Name = "ReadLogsPagging")]
        [FaultContract(typeof(LordarioLogManagementFault))]
        List<Log> ReadLogs(string dbName, int pageIndex, int pageSize, DateTimeOffset sinceDateTimeLog,
            DateTimeOffset? toDateTimeLog = null);
        [ServiceKnownType(typeof(DateTimeOffset))]
        [ServiceKnownType(typeof(List<Log>))]
        [ServiceKnownType(typeof(Guid))]
        [OperationContract(Name = "ReadLogs")]
        [FaultContract(typeof(LordarioLogManagementFault))]
        List<Log> ReadLogs(string dbName, DateTimeOffset sinceDateTimeLog, int? maxResults = null, DateTimeOffset? toDateTimeLog = null);

        /// <summary>
        /// Errors reach callers as LordarioLogManagementFault rather than as raw exceptions.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(LordarioLogManagementFault))]
        [ServiceKnownType(typeof(Log))]
        Log GetLastLog(string dbName);

        [OperationContract]
        [FaultContract(typeof(LordarioLogManagementFault))]
        [ServiceKnownType(typeof(IEnumerable<Log>))]
        IEnumerable<Log> GetLogs(string dbName);
    }
}
