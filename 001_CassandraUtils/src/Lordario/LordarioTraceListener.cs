/*
 * Sends System.Diagnostics trace output to a Cassandra table of LordarioLog rows and reads it
 * back. Write and WriteLine collect text in a per-thread buffer. Each Trace override lets the base
 * class format into that buffer, then AppendEntry turns the text into one row, queues it and calls
 * Flush. Flush sends the queued rows as one batch only once SetupSession has supplied a session,
 * so earlier rows wait in the queue. A per-thread flushing flag makes trace calls made during a
 * flush on that thread return without recording anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Cassandra;
using Cassandra.Data;
using Cassandra.Data.Linq;

namespace Lordario
{
    [LordarioSys]
    [AllowFiltering]
    public class LordarioLog
    {
        /// <summary>
        /// Rows are partitioned by machine and ordered within it by date, then category.
        /// </summary>
        [PartitionKey(0)]
        public string machine;
        [ClusteringKey(1)]
        public DateTimeOffset date;
        [ClusteringKey(2)]
        public string category;
        public string message;
    }

    public static class LordarioTraceLogReader
    {
        /// <summary>
        /// Returns rows from every machine whose date is strictly after start; filtering on a
        /// clustering column without the machine key relies on the AllowFiltering attribute on
        /// LordarioLog.
        /// </summary>
        public static IEnumerable<LordarioLog> GetLogStartingAt(Session session, DateTimeOffset start)
        {
            var data = from l in session.GetTable<LordarioLog>() where l.date > start select l;
            return data.Execute();
        }
    }

    public class LordarioTraceListener : TraceListener
    {
        /// <summary>
        /// Thread-static, so text written by different threads is never mixed into one entry.
        /// </summary>
        [ThreadStatic]
        static StringBuilder messageBuffer;
        [ThreadStatic]
        static bool flushing = false;
        private volatile Session session;
        private Table<LordarioLog> table;
        ConcurrentQueue<LordarioLog> traceLog = new ConcurrentQueue<LordarioLog>();

        private string machineName;

        public LordarioTraceListener(string machineName)
        {
            this.machineName = machineName;
        }

        /// <summary>
        /// Until this is called, Flush returns at once and entries only accumulate in traceLog.
        /// </summary>
        public void SetupSession(Session session)
        {
            this.session = session;
            this.table = session.GetTable<LordarioLog>();
            // in case something is buffered already - seems to help
            this.Flush();
        }

        public override bool IsThreadSafe
        {
            get { return true; }
        }

        public override void Write(string message)
        {
            if (flushing)
                return;
            if (messageBuffer == null)
                messageBuffer = new StringBuilder();
            messageBuffer.Append(message);
        }

        public override void WriteLine(string message)
        {
            if (flushing)
                return;
            if (messageBuffer == null)
                messageBuffer = new StringBuilder();
            messageBuffer.AppendLine(message);
        }

        public override void Flush()
        {
            if (session == null)
                return;
            // Set before touching the driver so any tracing it does on this thread is dropped
            // instead of re-entering Flush.
            flushing = true;
            try
            {
                Batch statement = session.CreateBatch();
                bool empty = true;
                // Drains everything queued, including rows other threads add meanwhile, into one
                // batch; Execute is skipped when nothing was dequeued.
                while (!traceLog.IsEmpty)
                {
                    LordarioLog log;
                    if (traceLog.TryDequeue(out log))
                    {
                        statement.Append(table.Insert(log));
                        empty = false;
                    }
                }
                if (!empty)
                    statement.Execute();
            }
            catch
            {
                // Any failure is caught and reported on the console so it does not reach the code
                // that was tracing.
                Console.WriteLine("Failed to write Trace to Cassandra");
            }
            finally
            {
                flushing = false;
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            if (flushing)
                return;
            // The base implementation writes the formatted header and data through Write and
            // WriteLine into messageBuffer, which AppendEntry then consumes.
            base.TraceData(eventCache, source, eventType, id, data);
            AppendEntry(id, eventType, eventCache);
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            if (flushing)
                return;
            base.TraceData(eventCache, source, eventType, id, data);
            AppendEntry(id, eventType, eventCache);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            if (flushing)
                return;
            base.TraceEvent(eventCache, source, eventType, id);
            AppendEntry(id, eventType, eventCache);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (flushing)
                return;
            base.TraceEvent(eventCache, source, eventType, id, format, args);
            AppendEntry(id, eventType, eventCache);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (flushing)
                return;
            base.TraceEvent(eventCache, source, eventType, id, message);
            AppendEntry(id, eventType, eventCache);
        }

        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            if (flushing)
                return;
            base.TraceTransfer(eventCache, source, id, message, relatedActivityId);
            AppendEntry(id, TraceEventType.Transfer, eventCache);
        }

        private void AppendEntry(int id, TraceEventType eventType, TraceEventCache eventCache)
        {
            if (flushing)
                return;
            if (messageBuffer == null)
                messageBuffer = new StringBuilder();
            // Takes and clears the thread's buffer and drops one trailing newline: "abc" plus a
            // newline is stored as "abc", while a buffer holding only a newline yields no row.
            string str = messageBuffer.ToString();
            messageBuffer.Length = 0;
            if (str.EndsWith(Environment.NewLine))
            {
                str = str.Substring(0, str.Length - Environment.NewLine.Length);
            }
            if (str.Length == 0)
                return;
            // Category is the TraceEventType name and date comes from the TraceEventCache
            // timestamp.
            LordarioLog log = new LordarioLog()
            {
                machine = machineName,
                category = eventType.ToString(),
                date = eventCache.DateTime,
                message = str,
            };

            traceLog.Enqueue(log);
            // Flushes on every entry, so once a session is set each traced event is written right
            // away.
            Flush();
        }
    }
}
