/*
 * Runs a caller-supplied Action on a background thread while this window is open, and keeps the
 * owner window from closing until this one closes. When the work finishes, the worker clears a
 * shared in-progress flag under progressGuard, pulses waiters, then closes the window and runs
 * completeAction on the UI thread. Closing the window or pressing abort requests cancellation
 * through abortAction, then waits for the worker to finish. Action must be set and ShowMe called
 * before the window loads.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2014
{
    public partial class OperationProgressWnd : Window
    {
        Action abortAction;
        Action completeAction;
        object progressGuard = new object();

        /// <summary>
        /// Invoked on the worker thread started in Window_Loaded, so it must be assigned before the
        /// window is shown.
        /// </summary>
        public Action Action;

        Thread reasoningThread;
        bool inProgress;

        public OperationProgressWnd(Action abortAction)
        {
            this.abortAction = abortAction;
            InitializeComponent();
        }

        public void ShowMe(Action completeAction, bool dialog = false)
        {
            this.completeAction = completeAction;

            if (!dialog)
                this.Show();
            else
                this.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lock (progressGuard)
            {
                inProgress = true;
            }

            (this.Owner as FluentEditor2Window).CanClose = false;

            reasoningThread = new Thread(() =>
            {
                Action();

                lock (progressGuard)
                {
                    inProgress = false;
                    // Wakes abort if it is blocked in Monitor.Wait on this flag.
                    Monitor.PulseAll(progressGuard);
                }
                // Close and completeAction touch the UI, so they are queued on the window's
                // dispatcher rather than run on the worker.
                Dispatcher.BeginInvoke(new Action(() => {
                    Close();
                    completeAction();
                }));

            });
            reasoningThread.Start();

        }

        private void abort()
        {
            lock (progressGuard)
            {
                // Checked under the lock, so abortAction is requested only while the worker has
                // not yet cleared the flag.
                if (inProgress)
                    abortAction();
            }
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(progressGuard, ref lockWasTaken);
                // Each Wait releases the lock until pulsed; if no pulse comes within 5000 ms, the
                // worker is aborted, the flag is cleared and the method returns without queuing
                // Close.
                while (inProgress)
                {
                    if (!Monitor.Wait(progressGuard, 5000))
                    {
                        reasoningThread.Abort();
                        inProgress = false;
                        return;
                    }
                }
            }
            finally
            {
                if (lockWasTaken)
                    Monitor.Exit(progressGuard);
            }


            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Close();
                }
                catch (Exception)
                {
                }
            }));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // After normal completion inProgress is already false, so this skips abortAction and
            // returns without waiting.
            abort();
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            abort();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            (this.Owner as FluentEditor2Window).CanClose = true;
        }
    }
}
