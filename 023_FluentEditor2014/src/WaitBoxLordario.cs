/*
 * Shows a progress dialog while a worker, chosen by WorkType, runs an operation that starts once
 * the window has first rendered. The worker reports back through UpdateProgress, NotifyError,
 * NotifySuccess and OnThreadFinished. Each of these marshals onto the UI thread with
 * Dispatcher.Invoke and acts on the window only while Open is true. Error and success notices
 * switch the button to "Ok" and set WaitingUserAnswer, so OnThreadFinished leaves the window up
 * until the user confirms. Without a notice, finishing closes the window with a DialogResult taken
 * from WorkSucceded, while the button either aborts the worker or closes with the stored result.
 */
using System.Windows;
using System.Windows.Controls;
using FluentEditor2014.LordarioInterop;
using System.Threading;

namespace FluentEditor2014
{
    /// <summary>
    /// Interaction logic for WaitBoxLordario.xaml
    /// </summary>
    public partial class WaitBoxLordario : Window
    {
        #region private members

        public IWorkerThread workingThread;
        private object[] workingData;

        /// <summary>
        /// This flag and _open are read from the worker's calls and written on the UI thread, so
        /// they are accessed under lockObject through properties.
        /// </summary>
        private bool waitingUserAnswer;
        bool _result;
        bool _open;
        public string lastMessage;
        public string errorString { get; set; }
        private object lockObject = new object();

        #endregion

        public WaitBoxLordario()
        {
            InitializeComponent();
                progressBar1.Value = 0;
        }
        public WaitBoxLordario(object[] data, WorkType toWork)
        {
            workingData = data;
            // WorkType values other than these three leave workingThread null, so
            // Window_ContentRendered starts nothing.
            if (toWork == WorkType.CONNECTION)
                workingThread = new LordarioConnectionWorkingThread(this);
            else if (toWork == WorkType.GETMODULE)
                workingThread = new LordarioGetModule(this);
            else if (toWork == WorkType.EXPORTTOLORDARIO)
                workingThread = new LordarioExportWokingThread(this);

            InitializeComponent();
                progressBar1.Value = 0;
        }

        private bool WaitingUserAnswer
        {
            get
            {
                lock (lockObject)
                {
                    return waitingUserAnswer;
                }
            }
            set
            {
                lock (lockObject)
                {
                    waitingUserAnswer = value;
                }
            }
        }

        public bool Open
        {
            get
            {
                lock(lockObject)
                    return _open;
            }
            set
            {
                lock(lockObject)
                    _open = value;
            }
        }
        public void UpdateProgress(double progress, string message = null)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // The bar moves only while Open is true, but the message text is updated either
                // way; a null or empty message hides the text block.
                if (Open)
                {
                    progressBar1.Value = progress;
                }
                if (!string.IsNullOrEmpty(message))
                {
                    messageTxtBlock.Visibility = Visibility.Visible;
                    messageTxtBlock.Text = message;
                }
                else
                {
                    messageTxtBlock.Visibility = Visibility.Hidden;
                    messageTxtBlock.Text = "";
                }
            }));
        }

        internal void NotifyError(string errorText)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (Open)
                {
                    progressBar1.Visibility = Visibility.Hidden;
                        messageTxtBlock.Visibility = Visibility.Visible;
                        messageTxtBlock.Text = errorText;
                    button1.Content = "Ok";
                    // The result is stored for button_Click to return once the user presses "Ok".
                    _result = false;
                    WaitingUserAnswer = true;
                }
            }));

        }
        internal void NotifySuccess()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (Open)
                {
                    progressBar1.Visibility = Visibility.Hidden;
                    messageTxtBlock.Visibility = Visibility.Visible;
                    messageTxtBlock.Text = "Uploaded Correctly the whole ontology.";
                    button1.Content = "Ok";
                    _result = true;
                    WaitingUserAnswer = true;
                }
            }));
        }
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so that later calls from the worker no longer touch the window.
            Open = false;
            // While the button still reads "Cancel" the worker is stopped; once a notice has
            // switched it to "Ok", the stored result is returned.
            if ((string)button1.Content == "Cancel")
            {
                AbortThread();
            }
            else
            {
                DialogResult = _result;
                Close();
            }
        }

        private void AbortThread()
        {
            if (!workingThread.isThreadStarted)
            {
                DialogResult = false;
                Close();
                return;
            }
            workingThread.Abort();
            // Waits at most 100 times 10 ms, about one second, for the worker to report it has
            // stopped, then closes with false either way.
            for (int i = 0; workingThread.isThreadStarted && i < 100; i++)
                Thread.Sleep(10);
            DialogResult = false;
            Close();
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
			if(workingThread != null && workingData != null)
			{
				// The check keeps a repeated ContentRendered from starting the worker twice.
				if (!workingThread.isThreadStarted)
				{
					workingThread.Start(workingData);
				}
			}
            
        }

        public void OnThreadFinished(string lastMessage = null)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // Skipped when the user has already closed the dialog or a notice is awaiting
                // confirmation; lastMessage is kept only when the work succeeded.
                if (Open && !WaitingUserAnswer)
                {
                    if (workingThread.WorkSucceded)
                    {
                        DialogResult = true;
                        this.lastMessage = lastMessage;
                    }
                    else
                    {
                        DialogResult = false;
                    }
                    Close();
                }
            }));
        }
    }
}
