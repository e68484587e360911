/*
 * Runs a caller-supplied start action on a background thread and shows the explanation lines it
 * reports as bullet lists in a rich text box. The public methods queue their work onto the UI
 * dispatcher, so the worker can call them. EndExplanation clears the inProgress flag under
 * progressGuard and pulses waiters. Closing the window while work is in progress calls the abort
 * action and blocks until EndExplanation signals or a wait times out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;




namespace FluentEditor2015
{
    public partial class ExplanationDialog : Window
    {
        Action startAction;
        Action abortAction;
        Thread explThread;

        /// <summary>
        /// Guards inProgress and is the monitor that EndExplanation pulses and Window_Closing waits
        /// on.
        /// </summary>
        private object progressGuard = new object();
        private bool inProgress = false;

        public ExplanationDialog(Action startAction, Action abortAction)
        {
            this.InitializeComponent();         

            this.startAction = startAction;
            this.abortAction = abortAction;
        }

        public void BeginExplanation()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Replacing the document discards lists left from an earlier run.
                this.rtb.Document = new FlowDocument();
            }));
        }

        public void AddExplanation(List<string> expx)
        {          
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each call appends one list holding one paragraph per string, so an empty input
                // still adds an empty list.
                List list = new List();
                foreach (string item in expx)
                {
                    list.ListItems.Add(new ListItem(new Paragraph(new Run(item))));
                }
                this.rtb.Document.Blocks.Add(list);
            }));        
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void whyButton_Click(object sender, RoutedEventArgs e)
        {
            this.Height = 320;

            this.progressBar.IsIndeterminate = true;

            lock (progressGuard)
            {
                // The flag is set before the thread starts, so a close during startup still
                // triggers the abort and the wait.
                this.inProgress = true;
            }

            this.whyButton.IsEnabled = false;

            this.BeginExplanation();

            this.explThread = new Thread(() =>
            {
                try
                {
                    startAction();
                }
                catch (Exception ex)
                {
                    Dispatcher.BeginInvoke(new Action(()=> 
                    {
                        // Closing here runs Window_Closing on the UI thread before the message box
                        // is shown.
                        this.Close();
                        MessageBox.Show(ex.Message, "FE error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));          
                }
            });
            this.explThread.Start();
        }

        public void EndExplanation(bool abort)
        {
            // On abort the progress bar is left indeterminate.
            if (!abort)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.progressBar.IsIndeterminate = false;
                        this.progressBar.Value = 100.0;
                    }));  
            }

            lock (progressGuard)
            {
                this.inProgress = false;
                // Wakes Window_Closing if it is blocked in Monitor.Wait.
                Monitor.PulseAll(progressGuard);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            lock (progressGuard)
            {
                if (this.inProgress)
                {
                    this.abortAction();
                }
            }

            // wait max. five seconds for the explainer thread
            lock (progressGuard)
            {
                while (this.inProgress)
                {
                    // Wait releases the lock while blocked, letting EndExplanation enter. It
                    // returns false after 5000 ms with no pulse, and the thread is then aborted.
                    if (!Monitor.Wait(progressGuard, 5000))
                    {
                        this.explThread.Abort();
                        this.inProgress = false;
                        break;
                    }
                }
            }
        }
    }
}
