/*
 * Progress window that runs a caller-supplied Action on a background thread, and keeps the owning
 * FluentEditor2Window from closing until this window has closed. The public Action field must be
 * set before the window loads. ShowMe stores the completion callback and shows the window, and
 * Window_Loaded then starts the worker. When the worker ends, it clears inProgress under
 * progressGuard, pulses any waiter and posts Close and the completion callback to the UI thread.
 * The abort button and closing the window both go through abort, which asks the operation to stop
 * and waits for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lordario.CNL;
using System.Windows.Threading;
using System.Threading;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for ProgressWnd.xaml
    /// </summary>
    public partial class OperationProgressWnd : Window
    {
        /// <summary>
        /// abortAction is the caller's way to ask the running Action to stop; completeAction runs
        /// on the UI thread after the window is told to close.
        /// </summary>
        Action abortAction;
        Action completeAction;
        public Action Action;
        Thread reasoningThread;        

        object progressGuard = new object();

        /// <summary>
        /// True from window load until the worker finishes or is forcibly stopped; it is only read
        /// or written while holding progressGuard.
        /// </summary>
        bool inProgress = false;

        public OperationProgressWnd(Action abortAction)
        {
            this.abortAction = abortAction;
            InitializeComponent();            
        }

        public void ShowMe(Action completeAction, bool dialog=false)
        {
            this.completeAction = completeAction;            
            if (!dialog)
                Show();
            else
            this.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {                        
            lock (progressGuard)
            {
                inProgress = true;
            }
            ((Owner as FluentEditor2Window).CanClose) = false;
            reasoningThread = new Thread(() =>
                {
                    try
                    {
                        Action();
                    }
                    catch (Exception ex)
                    {
                        // A failure of the operation is shown, an abort is not; the window still
                        // closes below.
                        if (!(ex is ThreadAbortException))
                            this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error)));
                    }
                    lock (progressGuard)
                    {
                        inProgress = false;
                        Monitor.PulseAll(progressGuard);
                    }
                    this.Dispatcher.BeginInvoke(new Action(()=>
                        {
                            Close();
                            // The completion callback runs whether the action succeeded or failed.
                            completeAction();
                        }));
                });
            reasoningThread.Start();                  
        }

        void abort()
        {            
            lock (progressGuard)
            {
                if (inProgress)
                {
                    abortAction();
                }
            }
            // The stop request and the wait are separate lock blocks. Monitor.Wait releases
            // progressGuard while waiting, so the worker can take the lock, clear inProgress and
            // pulse.
            lock (progressGuard)
            {
                while (inProgress)
                {
                    // A wait that gets no pulse within 5000 ms ends the wait: the worker thread is
                    // aborted, inProgress is cleared here and the method returns without posting a
                    // Close.
                    if (!Monitor.Wait(progressGuard, 5000))
                    {
                        reasoningThread.Abort();
                        inProgress = false;
                        return;
                    }
                }
            }
            // Close is posted rather than called, because abort also runs from Window_Closing; any
            // exception from the posted Close is ignored.
            this.Dispatcher.BeginInvoke(new Action(() => { try { Close(); } catch { } }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {                        
            // Every close passes through abort, including the Close the worker posts when it
            // finishes; by then inProgress is false, so no stop is requested, the wait loop is
            // skipped and only another Close is posted.
            abort();
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            abort();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            (Owner as FluentEditor2Window).CanClose = true;
        }        
    }    
}
