/*
 * Writes an exception as a trace warning with its type, its stack trace and the local time of the
 * next try, sleepTimeMS from now; the first call adds a Console.Out listener.
 */
using System;
using System.Diagnostics;

namespace Lordario.OntologyUploader
{
    public static class OntologyUploaderExceptionLogger
    {
        private static bool _initialized = false;

        public static void Write(Exception ex, int sleepTimeMS)
        {
            if(!_initialized)
            {
                TextWriterTraceListener myWriter = new TextWriterTraceListener(Console.Out);
                Trace.Listeners.Add(myWriter);
                _initialized = true;
            }

            Trace.TraceWarning("EXCEPTION: {0} NEXT TRY AT: {2}\n STACK TRACE: {1}", ex.GetType().ToString(), ex.StackTrace, DateTime.Now.AddMilliseconds(sleepTimeMS));
        }
    }
}
