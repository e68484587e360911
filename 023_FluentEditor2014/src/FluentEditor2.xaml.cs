/*
 * Coordinates the window's background work through shared locks: Invoke adds actions to a
 * lock-guarded queue and wakes its waiters, and a new annotation subject signals the taxonomy
 * monitor when a taxonomy is loaded. Resetting the tree stops the worker threads, empties the
 * queue, then rebuilds state on the UI dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using Fluent;
using System.Runtime.Serialization.Formatters.Binary;
using Lordario;
using System.Globalization;
using System.Threading;
using Lordario.ARS;
using Lordario.CNL.EN;
using Lordario.CNL;
using Lordario.CNL.DL;
using Lordario.Collections;
using RDotNet;
using Drasatro;
using static Lordario.CNL.EN.endict;
using FluentEditor2015.Properties;
using ListView = System.Windows.Forms.ListView;

namespace FluentEditor2015
{
    using System.Windows.Forms;

    public partial class FluentEditor2Window : IInvokable
    {
        private void annotMan_NewAnnotationSubject(object sender)
        {
            if (curTaxonomy != null)
            {
                lock (TaxonomyMonitor)
                {
                    // Monitor.Pulse must run while holding the lock; setting the flag first means
                    // a woken waiter sees it once it reacquires the lock.
                    TaxonomyMonitorChange = true;
                    Monitor.Pulse(TaxonomyMonitor);
                }
            }
        }

        public void Invoke(Action act)
        {
            lock (InvokeQueue)
            {
                InvokeQueue.Enqueue(act);
                // PulseAll wakes every thread waiting on the queue, not just one.
                Monitor.PulseAll(InvokeQueue);
            }
        }

        private void StopAll()
        {
            StopAutocompleteThread();
            StopReferenceParserThread();
            StopInvokeQueueThread();
            StopLordarioSyncThread();
            StopTaxonomyThread();
        }

        private void ClearTaxonomyTree()
        {
            // Threads stop before the queue is cleared; the state reset is queued to the
            // dispatcher and runs after this method returns.
            StopAll();
            ClearInvoke();
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    curTaxonomy = null;
                    curTaxonomyBrowser = null;
                    Initialize(selectedLanguage);
                }));
        }

        public void DoTreeReasoning()
        {
            IsStructural = false;
            UpdateReferences();
        }

        private void ClearInvoke()
        {
            lock (InvokeQueue)
            {
                InvokeQueue.Clear();
                // Pulsing after the clear wakes waiting threads so they find the queue empty.
                Monitor.PulseAll(InvokeQueue);
            }
        }

    }
}
