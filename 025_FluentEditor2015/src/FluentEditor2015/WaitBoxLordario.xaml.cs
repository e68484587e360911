/*
 * Dialog that shows progress while a Lordario worker thread runs an import, module fetch or
 * export. The constructor picks the worker from the WorkType, and the worker starts with the given
 * data once the window content is first rendered. The worker reports back through UpdateProgress,
 * NotifyError, NotifySuccess and OnThreadFinished, each of which runs its UI changes on the
 * dispatcher thread. Open stops these calls from touching the window after the user closes it.
 * WaitingUserAnswer makes error and success states wait for the user's click instead of closing at
 * once.
 */
using FluentEditor2015.LordarioInterop;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for WaitBoxLordario.xaml
    /// </summary>
    public partial class WaitBoxLordario : Window
    {

        #region Atrributes

        /// <summary>
        /// Left null by the parameterless constructor and by any WorkType not matched in the other
        /// constructor, so nothing is started then.
        /// </summary>
        public IWorkerThread workingThread;
        private object[] workingData = null;
        /// <summary>
        /// Guards waitingUserAnswer and _open, which are read and written from both the worker and
        /// the UI threads.
        /// </summary>
        private Object lockObject = new Object();
        private bool waitingUserAnswer = false;
        /// <summary>
        /// Becomes the DialogResult when the user dismisses an error or success message.
        /// </summary>
        private bool _result = false;
        private bool _open = false;
        public string lastMessage;
        public string errorString { get; set; }

        #endregion

        #region Constructors

        public WaitBoxLordario()
        {
            InitializeComponent();
            progressBar1.Value = 0;
        }

        /// <summary>
        /// Data is stored here and only passed to the worker in Window_ContentRendered.
        /// </summary>
        public WaitBoxLordario(object[] data, LordarioInterop.WorkType toWork)
        {
            workingData = data;
            if (toWork == LordarioInterop.WorkType.IMPORTATION)
            {
                workingThread = new LordarioConnectionWorkingThread(this);
            }
            else if (toWork == WorkType.GETMODULE)
            {
                workingThread = new LordarioGetModule(this);
            }
            else if (toWork == WorkType.EXPORTTOLORDARIO)
            {
                workingThread = new LordarioExportWokingThread(this);
            }
            InitializeComponent();
            progressBar1.Value = 0;
        }
        #endregion
        #region Properties

        private bool WaitingUserAnswer
        {
            get { lock (lockObject) { return this.waitingUserAnswer; } }

            set { lock (lockObject) { this.waitingUserAnswer = value; } }

        }
        public bool Open
        {
            get { lock (lockObject) { return this._open; } }
            set { lock (lockObject) { this._open = value; } }
        }
        #endregion
        public void UpdateProgress(double progress, string message = null)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // The bar moves only while the dialog is open, but the message text is updated
                // either way; a null or empty message hides the text block.
                if (this.Open)
                {
                    this.progressBar1.Value = progress;
                }
                if (!string.IsNullOrEmpty(message))
                {
                    this.messageTxtBlock.Visibility = System.Windows.Visibility.Visible;
                    this.messageTxtBlock.Text = message;
                }
                else
                {
                    this.messageTxtBlock.Visibility = System.Windows.Visibility.Hidden;
                    this.messageTxtBlock.Text = "";
                }
            }));
        }
        /// <summary>
        /// Swaps the progress view for the error text and sets WaitingUserAnswer, so
        /// OnThreadFinished will not close the window and the user's Ok click returns false.
        /// </summary>
        internal void NotifyError(string errorText)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (this.Open)
                {
                    progressBar1.Visibility = System.Windows.Visibility.Hidden;
                    messageTxtBlock.Visibility = System.Windows.Visibility.Visible;
                    this.messageTxtBlock.Text = errorText;
                    button1.Content = "Ok";
                    this._result = false;
                    WaitingUserAnswer = true;
                }
            }));

            return;
        }
        internal void NotifySuccess()
        {
            // Same flow as NotifyError, but the Ok click returns true.
            Dispatcher.Invoke(new Action(() =>
            {
                if (this.Open)
                {
                    progressBar1.Visibility = System.Windows.Visibility.Hidden;
                    messageTxtBlock.Visibility = System.Windows.Visibility.Visible;
                    this.messageTxtBlock.Text = "Uploaded Correctly the whole ontology.";
                    button1.Content = "Ok";
                    this._result = true;
                    WaitingUserAnswer = true;
                }
            }));
            return;
        }


        #region Handler for events

        /// <summary>
        /// Open is cleared first so that later worker callbacks leave the closing window alone.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            Open = false;
            //check if it was canceled by user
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
            // A worker that never started is not aborted; the dialog just closes with false.
            if (!workingThread.isThreadStarted)
            {
                DialogResult = false;
                Close();
                return;
            }
            workingThread.Abort();
            //wait the thread to die, but just for a little
            for (int i = 0; workingThread.isThreadStarted && i < 100; i += 1)
            {
                Thread.Sleep(10);
            }
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Starting here instead of in the constructor lets the window appear before work begins;
        /// the isThreadStarted check keeps a second render from starting it again.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (workingThread != null && workingData != null && !workingThread.isThreadStarted)
            {
                workingThread.Start(workingData);
            }
        }
        public void OnThreadFinished(string lastMessage = null)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Closes at once only if the dialog is open and no error or success message is
                // waiting for the user; lastMessage is kept only when the work succeeded.
                if (this.Open && !WaitingUserAnswer)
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
                    this.Close();
                }
            }));
        }
        #endregion
    }
}
