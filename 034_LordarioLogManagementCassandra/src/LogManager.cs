/*
 * Serves log reading and writing per keyspace by turning requests into day-by-day calls on a
 * CassandraLogSource, which owns the session. A time range is split across day partitions: the
 * newest day is read up to the end bound, whole days are read going back, and the oldest day is
 * read from the start bound, or one bounded query is used when both bounds fall on the same day. A
 * remaining count is passed on as the LIMIT of each query and reduced by the rows each query
 * returns, so reading stops once enough rows are gathered. Rows become Log objects through
 * CreateLog, which decodes the time from the date GUID. Empty or null keyspaces give null or
 * nothing instead of a query.
 */
using System;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using Lordario.GuidUtils;
using System.Collections.Generic;
using Lordario.LogManagement.Cassandra.Entities;

namespace Lordario.LogManagement.Cassandra
{
    public class LogManager : ILogManagerReader, ILogManagerWriter, ILogManager
    {
        #region [Contracts]
        /// <summary>
        /// Created once in the constructor and used by every read and write.
        /// </summary>
        private CassandraLogSource _logSource;

        public LogManager(Session traceingSession)
        {
            _logSource = new CassandraLogSource(traceingSession);
        }

        /// <summary>
        /// Walks back one UTC day at a time from today and returns the newest log of the first day
        /// that has any row.
        /// </summary>
        public Log GetLastLog(string keyspace)
        {
            if (string.IsNullOrEmpty(keyspace))
            {
                return null;
            }
            // Only passed along so CassandraLogSource can get the day_yyyymmdd column name.
            var logEntity = new log_entity();

            bool isExistRelevantData= false;
            var rows = new List<Row>();

            var currentDate = DateTime.UtcNow.Date;
            // The loop ends only when some day has a row, so a keyspace without logs gives null
            // before it starts.
            if (!GetLogs(keyspace).Any())
            {
                return null;
            }
            while (!isExistRelevantData)
            {
                rows = _logSource.GetLastLogOnDay(keyspace, logEntity, currentDate);
                if (rows.Any())
                {
                    isExistRelevantData = true;
                }
                // The day is stepped back even after a hit, but rows already holds the hit day's
                // result, so the returned log is unaffected.
                currentDate = currentDate.AddDays(-1);
            }

            return CreateLog(rows.First());
        }
        /// <summary>
        /// A lazy iterator over every row in the keyspace's log table; the query runs only when
        /// enumeration starts, and Any() stops after the first row.
        /// </summary>
        public IEnumerable<Log> GetLogs(string keyspace)
        {
            if (string.IsNullOrEmpty(keyspace))
            {
                yield break;
            }

            const string commandText = "SELECT * FROM \"{0}\".{1}";

            string fixedCommandText = string.Format(commandText, CassandraLogSource.EscapeKeyspace(keyspace), typeof (log_entity).Name);

            // The enumerator is disposed even if the caller stops early.
            using (var nextLogCollectionEnumerator = _logSource.GetNextLogs(fixedCommandText).GetEnumerator())
            {
                while (nextLogCollectionEnumerator.MoveNext())
                {
                    var row = nextLogCollectionEnumerator.Current;
                    yield return CreateLog(row);
                }
            }
        }
        /// <summary>
        /// Page pageIndex (counted from 0) of logs in the range, newest first. It fetches pageSize
        /// * (pageIndex + 1) rows and skips the earlier pages: pageSize 10 and pageIndex 2 fetch up
        /// to 30 rows and keep rows 21 to 30. Invalid paging or range values give an empty list.
        /// </summary>
        public List<Log> ReadLogs(string keyspace, int pageIndex, int pageSize, DateTimeOffset sinceDateTimeLog, DateTimeOffset? toDateTimeLog = null)
        {
            if (string.IsNullOrEmpty(keyspace))
            {
                return null;
            }
            // With no end bound, it uses now plus five minutes, and PrepareDate then keeps the
            // start day at today.
            var toDateTimeLogOrNow = !toDateTimeLog.HasValue ? DateTimeOffset.UtcNow.AddMinutes(5) : toDateTimeLog.Value;

            var rows = GetDateRangeLogs(keyspace, pageIndex, pageSize, sinceDateTimeLog, toDateTimeLogOrNow);

            var listItems = new List<Log>();
            foreach (var row in rows.Skip(pageSize * pageIndex).ToList())
            {
                listItems.Add(CreateLog(row));
            }
            return listItems;
        }
        /// <summary>
        /// Reads up to maxResults logs in the range, newest first; null maxResults sends no LIMIT
        /// and reads every day from the end day back to the start day.
        /// </summary>
        public List<Log> ReadLogs(string keyspace, DateTimeOffset sinceDateTimeLog, int? maxResults = null, DateTimeOffset? toDateTimeLog = null)
        {
            if (string.IsNullOrEmpty(keyspace))
            {
                return null;
            }
            var toDateTimeLogOrNow = !toDateTimeLog.HasValue ? DateTimeOffset.UtcNow.AddMinutes(5) : toDateTimeLog.Value;

            var currentDate = PrepareDate(toDateTimeLogOrNow);
            var rows = GetDateRangeLogs(keyspace, sinceDateTimeLog, toDateTimeLogOrNow, currentDate, maxResults);
        
            var listItems = new List<Log>();
   
            foreach (var row in rows)
            {
                listItems.Add(CreateLog(row));
            }
            return listItems;            
        }
        /// <summary>
        /// Logs without a keyspace, user name or action are dropped silently; the time stamp is
        /// always the current UTC time.
        /// </summary>
        public void WriteLog(string keyspace, string userName, Guid processId, string action, string added = null, string deleted = null)
        {
            if(string.IsNullOrEmpty(keyspace)||string.IsNullOrEmpty(userName)||string.IsNullOrEmpty(action))
            {
                return;
            }
            var dateUtcNow = DateTimeOffset.UtcNow;

            _logSource.WriteLog(keyspace, userName, processId, dateUtcNow, action, added, deleted);

        }
        #endregion

        #region [Aux methods]
        /// <summary>
        /// The date column holds a time-based GUID, so the log time is recovered from it rather
        /// than read as a timestamp.
        /// </summary>
        private Log CreateLog(Row row)
        {
            var log = new Log
            {
                Action = row.GetValue<string>("action"),
                AddedStuff = row.GetValue<string>("added_stuff"),
                Date = GuidGenerator.GetDateTimeOffset(row.GetValue<Guid>("date")),
                DeletedStuff = row.GetValue<string>("deleted_stuff"),
                ProcessId = row.GetValue<Guid>("process_id"),
                Username = row.GetValue<string>("username"),
            };
            return log;
        }
        /// <summary>
        /// Returns true when the request is invalid: a page size below 1, a negative page index, or
        /// a start that is not before the end.
        /// </summary>
        private bool CheckParameter(int pageSize, int pageIndex, DateTimeOffset sinceDateTimeLog, DateTimeOffset? toDateTimeLog)
        {
            return pageSize < 1 || pageIndex < 0 ||sinceDateTimeLog >= toDateTimeLog;
        }
        #endregion

        #region [Collect Logs]
        private List<Row> GetDateRangeLogs(string keyspace, int pageIndex, int pageSize, DateTimeOffset sinceDateTimeLog,DateTimeOffset toDateTimeLog)
        {
            if (CheckParameter(pageSize, pageIndex, sinceDateTimeLog, toDateTimeLog))
            {
                return new List<Row>();
            }

            //toDateTimeLog can't be greater than UtcNow because physically there can't be records after UtcNow
            var currentDate = PrepareDate(toDateTimeLog);

            // Rows needed to fill every page up to and including the requested one, for example
            // pageSize 10 and pageIndex 0 give 10.
            var numberOfLogsAddToCollection = pageSize * (pageIndex + 1);

            return GetDateRangeLogs(keyspace, sinceDateTimeLog, toDateTimeLog, currentDate, numberOfLogsAddToCollection);
        }
        /// <summary>
        /// Example with since on day 1 at 10:00 and to on day 3 at 12:00: day 3 is read up to
        /// 12:00, day 2 is read whole, and day 1 is read after 10:00. A null count stays null
        /// through each subtraction, so no query gets a LIMIT.
        /// </summary>
        private List<Row> GetDateRangeLogs(string keyspace, DateTimeOffset sinceDateTimeLog, DateTimeOffset toDateTimeLog,  
            DateTime newtoDateTimeLog, int? numberOfLogsAddToCollection = null)
        {
            var rows = new List<Row>();

            // When both bounds fall on the same day, a single query bounded on both sides is
            // enough. DateTimeOffset.Date takes the date in the value's own offset.
            if (sinceDateTimeLog.Date == newtoDateTimeLog)
            {
                return GetLogsFromDatabaseBilateralDateRange(keyspace, newtoDateTimeLog, sinceDateTimeLog, toDateTimeLog, numberOfLogsAddToCollection);
            }
            //Right Date Range (to dateTimeLog)
            rows.AddRange(GetLogsFromDatabaseRightDateRange(keyspace, newtoDateTimeLog, toDateTimeLog, numberOfLogsAddToCollection));
            // The end day is done, so the next step starts one day earlier.
            newtoDateTimeLog = newtoDateTimeLog.AddDays(-1);

            numberOfLogsAddToCollection -= rows.Count;
            //All day date range 
            while ((!numberOfLogsAddToCollection.HasValue || numberOfLogsAddToCollection > 0) && sinceDateTimeLog.Date < newtoDateTimeLog)
            {
                // Only the rows added by this day are subtracted, so the count shows how many rows
                // are still needed.
                var rowsCountBefore = rows.Count;
                rows.AddRange(GetLogsFromDatabaseAllDay(keyspace, newtoDateTimeLog, numberOfLogsAddToCollection));
                newtoDateTimeLog = newtoDateTimeLog.AddDays(-1);
                numberOfLogsAddToCollection -= rows.Count - rowsCountBefore;
            }
            //Left Date Range (from dateTimeLog)
            if (!numberOfLogsAddToCollection.HasValue || numberOfLogsAddToCollection > 0)
            {
                // After the loop newtoDateTimeLog has reached the start day, which is read only
                // after sinceDateTimeLog.
                rows.AddRange(GetLogsFromDatabaseLeftDateRange(keyspace, newtoDateTimeLog, sinceDateTimeLog, numberOfLogsAddToCollection));

            }
            return rows;
        }

        private IEnumerable<Row> GetLogsFromDatabaseAllDay(string keyspace, DateTime day_yyyymmdd, int? numberOfLogsAddToCollection)
        {
            return _logSource.GetLogsFromDatabaseAllDay(keyspace, day_yyyymmdd, numberOfLogsAddToCollection);
        }
        private List<Row> GetLogsFromDatabaseBilateralDateRange(string keyspace, DateTime day_yyyymmdd, DateTimeOffset sinceDateTimeLog, DateTimeOffset toDateTimeLog, int? limit = null)
        {
            return _logSource.GetLogsFromDatabaseOnDateRange(keyspace, day_yyyymmdd, sinceDateTimeLog, toDateTimeLog, limit);
        }
        private IEnumerable<Row> GetLogsFromDatabaseLeftDateRange(string keyspace, DateTime day_yyyymmdd, DateTimeOffset sinceDateTimeLog, 
            int? numberOfLogsAddToCollection = null)
        {
            return _logSource.GetLogsFromDatabaseLeftDateRange(keyspace, day_yyyymmdd, sinceDateTimeLog, numberOfLogsAddToCollection);
        }
        private IEnumerable<Row> GetLogsFromDatabaseRightDateRange(string keyspace, DateTime day_yyyymmdd, DateTimeOffset toDateTimeLog, int? numberOfLogsAddToCollection)
        {
            return _logSource.GetLogsFromDatabaseRightDateRange(keyspace, day_yyyymmdd, toDateTimeLog, numberOfLogsAddToCollection);
        }
        /// <summary>
        /// Clamps the end day to today's UTC date, so the walk back never starts on a future day.
        /// </summary>
        private DateTime PrepareDate(DateTimeOffset toDateTimeLog)
        {
            return toDateTimeLog.Date > DateTimeOffset.UtcNow.Date ? DateTimeOffset.UtcNow.Date : toDateTimeLog.Date;
        }

        #endregion
    }
}
