/*
 * Reads and writes rows of the log_entity table in a given keyspace through one shared Cassandra
 * session. Each read builds a CQL SELECT string that always fixes the day_yyyymmdd partition and
 * may add bounds on the date clustering column, which holds time-based GUIDs, then runs it as a
 * SimpleStatement. The private statement builders at the end supply that text for the public range
 * readers, and each appends LIMIT only when a limit is given. Writes go through a one-insert
 * batch. The keyspace is escaped before it is placed in a quoted identifier.
 */
using System;
using Cassandra;
using System.Linq;
using Cassandra.Data.Linq;
using Lordario.GuidUtils;
using CassandraExtensions;
using System.Collections.Generic;
using Lordario.LogManagement.Cassandra.Entities;

namespace Lordario.LogManagement.Cassandra
{
    public class CassandraLogSource
    {
        /// <summary>
        /// The session is given by the caller and kept for every query and write; this class never
        /// opens or disposes it.
        /// </summary>
        private Session _session;

        public CassandraLogSource(Session traceingSession)
        {
            _session = traceingSession;
        }

        /// <summary>
        /// Returns at most one row from the day's partition. The date clustering key is declared
        /// DESC, so that row is the newest log of the day. An empty list means no log on that day.
        /// logEntity is only used to get the column name from PropertyName.
        /// </summary>
        public List<Row> GetLastLogOnDay(string keyspace, log_entity logEntity, DateTime day_yyyymmdd)
        {
            // The day is written as a 'yyyy-MM-dd' literal, so the time part of day_yyyymmdd is
            // ignored.
            var statementText =
                string.Format("SELECT * FROM \"{0}\".{1} WHERE {2} = '{3}' LIMIT 1;", EscapeKeyspace(keyspace),
                              typeof (log_entity).Name, logEntity.PropertyName(a => a.day_yyyymmdd),
                              day_yyyymmdd.ToString("yyyy-MM-dd"));
            var statement = new SimpleStatement(statementText);
            var rows =
                _session.Execute(statement).ToList();
            return rows;
        }

        /// <summary>
        /// Returns every log of one day, or the first limit rows when limit has a value; ToList
        /// runs the query and reads all rows before returning.
        /// </summary>
        public IEnumerable<Row> GetLogsFromDatabaseAllDay(string keyspace, DateTime day_yyyymmdd, int? limit = null)
        {
            var statementText = GetLogsFromDatabaseAllDayStatement(keyspace, day_yyyymmdd, limit);
            var resultRows = _session.Execute(new SimpleStatement(statementText)).GetRows();

            return resultRows.ToList();
        }
        /// <summary>
        /// Returns logs of one day whose date is strictly after sinceDateTimeLog; a log at exactly
        /// that instant is left out.
        /// </summary>
        public IEnumerable<Row> GetLogsFromDatabaseLeftDateRange(string keyspace, DateTime day_yyyymmdd, DateTimeOffset sinceDateTimeLog, int? limit = null)
        {
            var statementText = GetLogsFromDatabaseLeftDateRangeStatement(keyspace, day_yyyymmdd, sinceDateTimeLog, limit);
            var resultRows = _session.Execute(new SimpleStatement(statementText)).GetRows();

            return resultRows.ToList();
        }
        /// <summary>
        /// Returns logs of one day with since &lt; date &lt;= to, so the lower bound is exclusive
        /// and the upper bound inclusive.
        /// </summary>
        public List<Row> GetLogsFromDatabaseOnDateRange(string keyspace, DateTime day_yyyymmdd, DateTimeOffset sinceDateTimeLog, DateTimeOffset toDateTimeLog, int? limit = null)
        {
            var statementText = GetLogsFromDatabaseOnDateRangeStatement(keyspace, day_yyyymmdd, sinceDateTimeLog, toDateTimeLog, limit);
            var resultRows = _session.Execute(new SimpleStatement(statementText)).GetRows();

            return resultRows.ToList();
        }
        /// <summary>
        /// Returns logs of one day whose date is at or before toDateTimeLog.
        /// </summary>
        public IEnumerable<Row> GetLogsFromDatabaseRightDateRange(string keyspace, DateTime day_yyyymmdd, DateTimeOffset toDateTimeLog, int? limit = null)
        {
            var statementText = GetLogsFromDatabaseRightDateRangeStatement(keyspace, day_yyyymmdd, toDateTimeLog, limit);
            var resultRows = _session.Execute(new SimpleStatement(statementText)).GetRows();

            return resultRows.ToList();
        }

        /// <summary>
        /// Runs a ready CQL string as is and hands back the row enumeration without ToList, so rows
        /// are read as the caller enumerates them.
        /// </summary>
        public IEnumerable<Row> GetNextLogs(string statement)
        {
            var rowSet = _session.Execute(new SimpleStatement(statement));
            return rowSet.GetRows();
        }

        /// <summary>
        /// Stores one log row, keyed by the UTC calendar day of date and a time-based GUID made
        /// from date, so later range queries can compare on that GUID.
        /// </summary>
        public void WriteLog(string keyspace, string userName, Guid processId, DateTimeOffset date, string action, string added = null, string deleted = null)
        {
            // The batch holds a single insert, sent with Quorum consistency.
            var btch = _session.CreateBatch();

            btch.Append(_session.GetTable<log_entity>(null, keyspace).Insert(new log_entity
                                        {
                                            day_yyyymmdd = date.UtcDateTime.Date,
                                            date = GuidGenerator.GenerateTimeBasedGuid(date),
                                            action = action,
                                            process_id = processId,
                                            username = userName,
                                            added_stuff = added,
                                            deleted_stuff = deleted,
                                        }));

            btch.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
        }

        /// <summary>
        /// Doubles each double quote so the name stays one quoted identifier, for example a"b
        /// becomes a""b; null is passed through as null.
        /// </summary>
        internal static string EscapeKeyspace(string keyspace)
        {
            return keyspace == null ? null : keyspace.Replace("\"", "\"\"");
        }

        #region [Cassandra Statements]

        /// <summary>
        /// Builds "SELECT ... WHERE day = '...'", adds " LIMIT n" when limit has a value, then ends
        /// with ";". With limit 5 the text ends in "LIMIT 5;".
        /// </summary>
        private string GetLogsFromDatabaseAllDayStatement(string keyspace, DateTime day_yyyymmdd, int? limit = null)
        {
            var logEntity = new log_entity();
            var statementText =
                string.Format("SELECT * FROM  \"{0}\".{1} WHERE {2} = '{3}'", EscapeKeyspace(keyspace),
                              typeof(log_entity).Name, logEntity.PropertyName(a => a.day_yyyymmdd),
                              day_yyyymmdd.ToString("yyyy-MM-dd"),
                              limit);

            if (limit.HasValue)
            {
                statementText = string.Format("{0} LIMIT {1}", statementText, limit.Value);
            }
            // The semicolon goes on last so it follows any LIMIT clause.
            statementText += ";";
            return statementText;
        }
        /// <summary>
        /// Same pattern as the all-day builder, with an added strict "date &gt; GUID(since)"
        /// condition.
        /// </summary>
        private string GetLogsFromDatabaseLeftDateRangeStatement(string keyspace, DateTime day_yyyymmdd, DateTimeOffset sinceDateTimeLog, int? limit = null)
        {
            var logEntity = new log_entity();
            var statementText =
                string.Format("SELECT * FROM  \"{0}\".{1} WHERE {2} = '{3}' AND {4} > {5}", EscapeKeyspace(keyspace),
                              typeof(log_entity).Name, logEntity.PropertyName(a => a.day_yyyymmdd),
                              day_yyyymmdd.ToString("yyyy-MM-dd"),
                              logEntity.PropertyName(a => a.date), GuidGenerator.GenerateTimeBasedGuid(sinceDateTimeLog));

            if (limit.HasValue)
            {
                statementText = string.Format("{0} LIMIT {1}", statementText, limit.Value);
            }
            statementText += ";";
            return statementText;
        }
        /// <summary>
        /// Puts both bounds on the date column within one day partition: "date &lt;= GUID(to) AND
        /// date &gt; GUID(since)".
        /// </summary>
        private string GetLogsFromDatabaseOnDateRangeStatement(string keyspace, DateTime day_yyyymmdd, DateTimeOffset sinceDateTimeLog, DateTimeOffset toDateTimeLog, int? limit = null)
        {

            var logEntity = new log_entity();
            var statementText =
                string.Format("SELECT * FROM  \"{0}\".{1} WHERE {2} = '{3}' AND {4} <= {5} AND {6} > {7}", EscapeKeyspace(keyspace),
                              typeof(log_entity).Name, logEntity.PropertyName(a => a.day_yyyymmdd),
                              day_yyyymmdd.ToString("yyyy-MM-dd"),
                              logEntity.PropertyName(a => a.date), GuidGenerator.GenerateTimeBasedGuid(toDateTimeLog),
                              logEntity.PropertyName(a => a.date), GuidGenerator.GenerateTimeBasedGuid(sinceDateTimeLog));

            if (limit.HasValue)
            {
                statementText = string.Format("{0} LIMIT {1}", statementText, limit.Value);
            }
            statementText += ";";
            return statementText;
        }
        /// <summary>
        /// Same pattern with only the upper bound "date &lt;= GUID(to)".
        /// </summary>
        private string GetLogsFromDatabaseRightDateRangeStatement(string keyspace, DateTime day_yyyymmdd, DateTimeOffset toDateTimeLog, int? limit = null)
        {
            var logEntity = new log_entity();
            var statementText =
                string.Format("SELECT * FROM  \"{0}\".{1} WHERE {2} = '{3}' AND {4} <= {5}", EscapeKeyspace(keyspace),
                              typeof(log_entity).Name, logEntity.PropertyName(a => a.day_yyyymmdd),
                              day_yyyymmdd.ToString("yyyy-MM-dd"),
                              logEntity.PropertyName(a => a.date), GuidGenerator.GenerateTimeBasedGuid(toDateTimeLog));

            if (limit.HasValue)
            {
                statementText = string.Format("{0} LIMIT {1}", statementText, limit.Value);
            }
            statementText += ";";
            return statementText;
        }

        #endregion
    }
}
