/*
 * Starts the editor and manages its windows and unhandled errors. On startup it parses the command
 * line, which records the file to load and the update URL. It then launches a separate
 * splash-screen process; when that process exits, the main window closes. Static helpers scan
 * Application.Current.Windows on the dispatcher thread to find, create, reuse or close editor
 * windows by file path, emptiness or connection ID, and OpenFile passes a file through
 * auto-recovery before loading it into one. Dispatcher and AppDomain errors both go through
 * ExceptionHandler, which handles one error at a time and queues the ones that arrive meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Forms = System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using FluentEditor2015.Startup;
using System.Runtime.CompilerServices;
using System.Resources;
using System.IO;
using System.Windows;
using CommandLine;
using CommandLine.Text;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Holds the splash process that ProcessArgsFirst starts; it is set back to null when
        /// starting that process throws.
        /// </summary>
        static Process splashReference = null;
		public static Process SplashReference { 
			get
			{
				return App.splashReference;
			}
			set
			{
				App.splashReference = value;
			}
		}
		/// <summary>
		/// Each call to GetEmptyDocumentName appends the current counter value and then increments
		/// it, so names run Document1.encnl, Document2.encnl and so on.
		/// </summary>
		public static string baseEmptyDocumentName = "Document";
        private static int nDocumentNumber = 1;       
        /// <summary>
        /// Set to true just before the splash process starts, and back to false by
        /// SplashScreen_Closed on the dispatcher.
        /// </summary>
        public static bool SplashScreenRunning = false;

          /// <summary>
          /// Replaced by a fresh Options instance on every ParseArgument call, so it always
          /// reflects the most recent parse.
          /// </summary>
          public static Options commandLineOptions = null;

        /// <summary>
        /// Result of the first-load parse: the file to open, an empty string when none was given,
        /// or null when parsing failed.
        /// </summary>
        static string whatToLoad = "";
        static string updateFileLocation_param = "/updateFileLocation";
        /// <summary>
        /// Default update URL; on first load ParseArgument always overwrites it, either with the -u
        /// value or with a URL built from the application ID and version.
        /// </summary>
        static string updateFileLocation = "http://updates.example/download/GetFile.aspx";

        /// <summary>
        /// Exceptions that arrive while another is being handled; ExceptionHandler stops pushing
        /// once ten are queued.
        /// </summary>
        static ConcurrentStack<Exception> ErrorStack = new ConcurrentStack<Exception>();
        /// <summary>
        /// Once Terminated is true, every later ExceptionHandler call returns false at once;
        /// ErrorBeingHandled marks that one error is currently in progress.
        /// </summary>
        static bool ExceptionHandlingTerminated = false, ErrorBeingHandled = false;

        /// <summary>
        /// Subscribing in the constructor means errors thrown during OnStartup and argument parsing
        /// already reach ExceptionHandler.
        /// </summary>
        public App()
        {
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the list is complete when it is returned. The
        /// exact-type test leaves out subclasses of FluentEditor2Window.
        /// </summary>
        public static List<FluentEditor2Window> getAllOpenedFEWindows() {
            List<FluentEditor2Window> allFEWnds = new List<FluentEditor2Window>();
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Window newWindow in Application.Current.Windows)
                    {
                        if (newWindow.GetType() == typeof(FluentEditor2Window))
                        {
                            allFEWnds.Add(newWindow as FluentEditor2Window);
                        }
                    }
                }));
            return allFEWnds;
        }

        /// <summary>
        /// Compares FilePath with plain string equality. If several windows match, the last one in
        /// Windows order is returned; null means no match.
        /// </summary>
        public static FluentEditor2Window findFluenEditor2Window(string fileName) {
            FluentEditor2Window wndTmp = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Window newWindow in Application.Current.Windows)
                    {
                        if (newWindow.GetType() == typeof(FluentEditor2Window))
                        {
                            if (((FluentEditor2Window)newWindow).FilePath == fileName)
                            {
                                wndTmp = (FluentEditor2Window)newWindow;
                            }
                        }
                    }
                }));
            return wndTmp;
        }

        /// <summary>
        /// The index counts every application window, not just editor windows. An index at or past
        /// Count is ignored, and this method does not go through the dispatcher.
        /// </summary>
        public static void focusFluentEditor2Window(int index)
        {
            if (index < Application.Current.Windows.Count)
            {
                Application.Current.Windows[index].Show();
                Application.Current.Windows[index].Activate();
            }
        }

        /// <summary>
        /// A window counts as empty when it has no path, empty editor text and Lordario mode off.
        /// It uses "is", so unlike the other lookups it also matches subclasses; the last match
        /// wins.
        /// </summary>
        public static FluentEditor2Window findEmptyFluentEditor2Window()
        {
            FluentEditor2Window wndTmp = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (Window newWindow in Application.Current.Windows)
                    {
                        if (newWindow is FluentEditor2Window)
                        {
                            FluentEditor2Window feWnd = ((FluentEditor2Window)newWindow);
                            if (feWnd.FilePath == null && feWnd.CnlEditorControl.Text == "" &&
                                feWnd.CnlEditorControl.IsLordarioMode == false)
                            {
                                wndTmp = (FluentEditor2Window)newWindow;
                            }
                        }
                    }
                }));
            return wndTmp;
        }

        /// <summary>
        /// Keeps one empty window, reused or newly created, and closes every other editor window. A
        /// window that is still listed after Close had its close cancelled; the method then returns
        /// false at once and leaves the remaining windows open.
        /// </summary>
        public static bool CloseAllCreateEmptyWindow()
        {
            FluentEditor2Window wndTmp = newOrEmptyFluentEditor2Window();

            foreach (Window inst in Application.Current.Windows)
            {
                if (inst is FluentEditor2Window && !inst.Equals(wndTmp))
                {
                    inst.Close();
                    if (Application.Current.Windows.OfType<FluentEditor2Window>().Contains(inst))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// When no empty window exists, a new one is created, shown and activated on the dispatcher
        /// thread, so callers on any thread get a visible window.
        /// </summary>
        public static FluentEditor2Window newOrEmptyFluentEditor2Window()
        {
            FluentEditor2Window newWnd = findEmptyFluentEditor2Window();
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (newWnd == null)
                    {
                        newWnd = new FluentEditor2Window();
                        newWnd.ShowActivated = true;
                        newWnd.Show();

                        newWnd.Activate();
                    }
                }));
            return newWnd;
        }

        /// <summary>
        /// Returns the window whose FE_Protege_Conn_ID equals wndID. Otherwise it takes an empty or
        /// new window and stamps the ID on it. A null wndID skips the search and yields a window
        /// whose ID is set to null.
        /// </summary>
        public static FluentEditor2Window getFEWindowWithID(string wndID)
        {
            FluentEditor2Window newWnd = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (wndID != null)
                {
                    foreach (Window newWindow in Application.Current.Windows)
                    {
                        if (newWindow.GetType() == typeof(FluentEditor2Window))
                        {
                            if (((FluentEditor2Window)newWindow).FE_Protege_Conn_ID == wndID)
                            {
                                newWnd = (FluentEditor2Window)newWindow;
                            }
                        }
                    }
                }
            }));

            if (newWnd != null)
            {
                return newWnd;
            }

            // newOrEmptyFluentEditor2Window makes its own Dispatcher.Invoke call. On the
            // dispatcher thread that inner call runs inline, so this nesting does not block.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                newWnd = newOrEmptyFluentEditor2Window();
                newWnd.FE_Protege_Conn_ID = wndID;
            }));

            return newWnd;
        }

        /// <summary>
        /// Performs the same ID search as getFEWindowWithID but never creates a window. A null ID
        /// always gives false.
        /// </summary>
        public static bool findFEWindowWithID(string wndID)
        {
            bool wndFound = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (wndID != null)
                {
                    foreach (Window newWindow in Application.Current.Windows)
                    {
                        if (newWindow.GetType() == typeof(FluentEditor2Window))
                        {
                            if (((FluentEditor2Window)newWindow).FE_Protege_Conn_ID == wndID)
                            {
                                wndFound = true;
                            }
                        }
                    }
                }
            }));

            return wndFound;
        }

        /// <summary>
        /// Clears the ID only on the given window and only while it still carries that ID. It does
        /// so under the window's lockForWndID, and the return ends the search after that single
        /// match.
        /// </summary>
        public static void resetThisWndID(string wndID, FluentEditor2Window wndToReset)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (wndID != null)
                {
                    foreach (Window newWindow in Application.Current.Windows)
                    {
                        if (newWindow.GetType() == typeof(FluentEditor2Window))
                        {
                            if (((FluentEditor2Window)newWindow).FE_Protege_Conn_ID == wndID && ((FluentEditor2Window)newWindow) == wndToReset)
                            {
                                lock (((FluentEditor2Window)newWindow).lockForWndID)
                                {
                                    ((FluentEditor2Window)newWindow).FE_Protege_Conn_ID = null;
                                    return;
                                }
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Skips names that already have an unsaved copy awaiting recovery. Example: with the
        /// counter at 1 and Document1.encnl pending in the temp folder, the result is
        /// Document2.encnl and the counter ends at 3.
        /// </summary>
        public static string GetEmptyDocumentName()
        {
            string fileName = baseEmptyDocumentName + (nDocumentNumber++) + ".encnl";
            while (AutoRecovery.CheckFileForRecovery(AutoRecovery.TmpDirectoryForUnsavedDoc + fileName))
            {
                fileName = baseEmptyDocumentName + (nDocumentNumber++) + ".encnl";
            }

            return fileName;
        }

        public static void OpenFile(string fileName, bool recovery = false)
        {
            {
                // If a recovery copy exists, answering No discards it and the normal open
                // continues. Answering Yes hands the recovery to AutoRecovery and returns
                // immediately.
                if (AutoRecovery.CheckFileForRecovery(fileName))
                {
                     if (MessageBox.Show("Do you want to recover an unsaved version of " + fileName + "?\n If no, the recovery copy will be discarded.", "Auto recovery", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                       AutoRecovery.RecoverOrDiscard(fileName, null, false);
                    }
                    else
                    {
                        // open window for recovery
                       AutoRecovery.RecoverOrDiscard(fileName, null, true);
                        return;
                    }
                }
                // When a window already shows this path, it is only brought to the front; the file
                // is not reloaded.
                FluentEditor2Window newWnd = findFluenEditor2Window(fileName);
                if(newWnd == null)
                {
                    newWnd = newOrEmptyFluentEditor2Window();
                }
                else
                {
                    newWnd.ShowActivated = true;
                    newWnd.Show();

                    newWnd.Activate();
                    return;
                }
                // The crash-recovery flag is set and the list view marked not ready before
                // anything is loaded into the window.
                newWnd.recoveredAfterCrash = recovery;
                newWnd.listView.isReady = false;

                newWnd.ShowActivated = true;
                newWnd.Show();

                Uri outUri;
                // Uri.TryCreate also accepts absolute local paths as file URIs, so the error
                // message below is reached only for names that are neither an existing file nor
                // absolute.
                if (File.Exists(fileName) || Uri.TryCreate(fileName, UriKind.Absolute, out outUri))
                {
                    newWnd.chooseActionOnFileOpen(fileName, recovery);
                }
                else
                {
                    if (!File.Exists(fileName))
                    {
                        MessageBox.Show(newWnd, "The file " + fileName + " does not exist.",
                            "Opening file error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                newWnd.Activate();
            }
        }
   
        /// <summary>
        /// Finds the window already showing fileName, or an empty or new one. It then stamps wndId
        /// and shows the window; it does not load the file's contents.
        /// </summary>
        public static FluentEditor2Window OpenFile(string fileName,string wndId)
        {
            FluentEditor2Window newWnd = findFluenEditor2Window(fileName);
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (newWnd == null)
                    {
                        newWnd = newOrEmptyFluentEditor2Window();
                    }
                    newWnd.FE_Protege_Conn_ID = wndId;

                    newWnd.ShowActivated = true;
                    newWnd.Show();

                    newWnd.Activate();
                }));

            return newWnd;
        }

		/// <summary>
		/// Parses with isFirstLoad false, so the update location stays unchanged. A null result
		/// (parse failure) or an empty one (no file given) opens nothing.
		/// </summary>
		public static void OpenFile(string[] args)
		{
            string argument = ParseArgument(args, false);

                if (!String.IsNullOrEmpty(argument))
                {
                    OpenFile(argument);
                }
            
		}

        /// <summary>
        /// The -f/--file value takes priority over the first positional value. Returns an empty
        /// string when neither is given, and null on a parse failure, with the usage text left in
        /// ArgumentMessage.
        /// </summary>
        public static string ParseArgument(string[] args, bool isFirstLoad)
        {
            string firstArgument = "";
            
                    commandLineOptions = new Options();
            if (CommandLine.Parser.Default.ParseArguments(args, commandLineOptions))
                {
                    // Values are available here
                    if (!String.IsNullOrEmpty(commandLineOptions.fileName))
                    {
                        firstArgument = commandLineOptions.fileName;
                      
                    }
                    else 
                       if (commandLineOptions.Filenames.Count() > 0 && !String.IsNullOrEmpty(commandLineOptions.Filenames[0]))
                    {
                        firstArgument = commandLineOptions.Filenames[0];
                      
                    }
            
                    if(isFirstLoad && !String.IsNullOrEmpty(commandLineOptions.UpdateLocation))
                    {
                        UpdateFileLocation = commandLineOptions.UpdateLocation;
                        Console.WriteLine("Update location: {0}", commandLineOptions.UpdateLocation);
                    }
                    else 
                        if(isFirstLoad)
                    {
                        // Example: with ID 3 and product version V, the query string becomes
                        // castID=3&ver=V.
                        UpdateFileLocation = string.Format("http://updates.example/download/GetFile.aspx?castID={0}&ver={1}", ApplicationGlobalID, ApplicationVersion);
                    }

                return firstArgument;
                }
                else
                {
                    ArgumentMessage = commandLineOptions.GetUsage();
                    return null;
                }
        }

        /// <summary>
        /// The splash text, licensee and version have their spaces replaced by semicolons, so each
        /// stays a single space-separated argument on the splash command line. Any exception leaves
        /// SplashReference null, and startup continues without a splash.
        /// </summary>
        public void ProcessArgsFirst(string[] args)
        {
            whatToLoad = ParseArgument(args, true);
         
            try
            {  
                
                string[] stringArray = new string[] { "Loading Plugins..." };
                // Joining the single element and replacing spaces gives "Loading;Plugins...".
                string spText = string.Join(" ", stringArray).Replace(" ", ";");
                string user = UserSupport.LicenseManager.Manager.LiceseeName.Replace(" ", ";");
                string version = string.Format("Version: {0} Build: {1}",Forms.Application.ProductVersion, Assembly.GetExecutingAssembly().GetName().Version).Replace(" ", ";");
                string licType = ".";
                var data = UserSupport.LicenseManager.GetUserData();
                if(data !=null)
                {
                    // The flag becomes "mark" when there is no user data, when a license type is
                    // present, or when the product is not registered; otherwise it stays ".".
                    if ((data.LicenseType != null && data.LicenseType.Length > 0)
                        || UserSupport.LicenseManager.Manager.IsRegistered == false)

                    {
                        licType = "mark";
                    }
                }
                else
                {
                    licType = "mark";
                }
                 

                SplashReference = new Process();
                SplashReference.StartInfo.FileName = "SplashScreenApp.exe";
                // Arguments are passed in a fixed order: the leading token, the status text, the
                // user, the version, then the license flag.
                SplashReference.StartInfo.Arguments = "/VCBC89 " + spText.ToString() + " " + user + " " + version + " " + licType;
                SplashReference.StartInfo.CreateNoWindow = true;
                SplashReference.StartInfo.UseShellExecute = false;
                // Without EnableRaisingEvents the Exited handler is never raised.
                SplashReference.EnableRaisingEvents = true;
                SplashReference.Exited += new EventHandler(SplashScreen_Closed);
                SplashScreenRunning = true;
                SplashReference.Start();
            }
            catch (Exception exc)
            {
                SplashReference = null;
            }
        }

        /// <summary>
        /// Exited is raised on a thread other than the UI thread, so closing the main window and
        /// clearing SplashScreenRunning are marshalled to the dispatcher.
        /// </summary>
        private void SplashScreen_Closed(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (Window mainWindow in Application.Current.Windows)
                {
                    if (mainWindow == Application.Current.MainWindow)
                    {
                        Window mw = mainWindow;
                        mainWindow.Dispatcher.Invoke(new Action(mw.Close));
                    }
                }
                SplashScreenRunning = false;
            }));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Setting the en-US default culture before argument processing makes threads created
            // later format numbers and dates the same way on every machine.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            
            ProcessArgsFirst(e.Args);
            // Runs after the arguments are parsed, so handlers of the Startup event can already
            // read WhatToLoad and commandLineOptions.
            base.OnStartup(e);
         }

        private void OnApplicationStartup(object sender, StartupEventArgs e)
        {
        }

        public static string WhatToLoad 
        {
            get
            {
                return whatToLoad;
            }
            set
            {
                whatToLoad = value;
            }
        }

        public static string UpdateFileLocation
        {
            get
            {
                return updateFileLocation;
            }
            private set
            {
                updateFileLocation = value;
            }
        } 

        /// <summary>
        /// Constant application ID that is placed into the default update URL.
        /// </summary>
        public static int ApplicationGlobalID 
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Reads ProductVersion from the file version resource of the executing assembly, not from
        /// its assembly version.
        /// </summary>
        public static string ApplicationVersion
        {
            get
            {
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
            }
        }

        /// <summary>
        /// Returns true when the error was reported here. Current_DispatcherUnhandledException
        /// kills the process on true or on an exception, and lets it continue on false, which means
        /// the error was ignored, queued or forwarded.
        /// </summary>
        public static bool ExceptionHandler(Exception ex)
        {
            if (ExceptionHandlingTerminated || Application.Current == null)
            {
                return false;
            }
            
            // While another error is in progress, this one is queued, up to ten, and the caller is
            // told it was not handled.
            if(ErrorBeingHandled)
            {
                if (ErrorStack.Count < 10)
                {
                    ErrorStack.Push(ex);
                }
                return false;
            }

            ErrorBeingHandled = true;

            try
            {
                // Off the UI thread, the busy flag is cleared and the error is posted to the
                // dispatcher with BeginInvoke, so reporting always runs on the UI thread.
                if(Thread.CurrentThread != Application.Current.Dispatcher.Thread)
                {
                    ErrorBeingHandled = false;
                    Invoke_HandleError(ex);
                    return false;
                }
                
                    // Five or more queued errors switch handling off for good. The throw below,
                    // which joins all queued messages into one report, is caught by the catch
                    // block of this same method.
                    if (ErrorStack.Count >= 5)
                {
                    ExceptionHandlingTerminated = true;
                    Exception ex2;
                    string report = "Too many simultaneous errors have been thrown in the background: \n" +
                        System.DateTime.Now.ToString("hh:mm:ss.ff tt") + ": " + ex.Message + " " + ex.StackTrace.ToString() + " \n";
                    while (ErrorStack.Count > 0)
                    {
                        if (ErrorStack.TryPop(out ex2))
                        {
                            report += ex2.Message + " \n";
                        }
                    }
                    throw new Exception(report);
                }
                    ErrorReporting.ReportException(ex);


                    // The splash is closed only after the report; ErrorHandled then clears the
                    // busy flag and takes up the next queued error.
                    FluentEditor2015.Startup.SplashScreen.CloseSplashScreen(false, SplashReference);
                    ErrorHandled(ex);
                
            }
            catch (Exception ex3)
            {
                // Any failure while handling, including the too-many-errors throw, disables all
                // further handling and reports the failure itself.
                ExceptionHandlingTerminated = true;
                ErrorReporting.ReportException(ex3);
                FluentEditor2015.Startup.SplashScreen.CloseSplashScreen(false, SplashReference);
            }
            
            return true;
        }

        /// <summary>
        /// Clears the busy flag and hands one queued exception back to ExceptionHandler. That call
        /// ends in ErrorHandled again, so the queue drains one error at a time until it is empty or
        /// handling is terminated.
        /// </summary>
        static void ErrorHandled(Exception ex)
        {
            ErrorBeingHandled = false;
            
            if (ErrorStack.Count > 0)
            {
                if(ExceptionHandlingTerminated || Application.Current == null)
                {
                    return;
                }
                

                Exception ex2;
                ErrorStack.TryPop(out ex2);
                ExceptionHandler(ex2);
            }
        }

        /// <summary>
        /// Runs asynchronously on the dispatcher. ErrorHandled goes first, so the busy flag is
        /// clear and one queued error is taken up before the forwarded one is handled.
        /// </summary>
        static void Invoke_HandleError(Exception ex)
        {
            ((App)Application.Current).Dispatcher.BeginInvoke((Action<Exception>)
                    ((_ex) =>
                    {
                        ErrorHandled(_ex);
                        ExceptionHandler(_ex);
            }), ex);
            return;
        }

        /// <summary>
        /// Marking the event handled keeps WPF from ending the application itself. The finally
        /// block then decides whether to kill the process, based on what ExceptionHandler returned.
        /// </summary>
        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            bool closeApplication = true;
            try
            {
                e.Handled = true;
                closeApplication = ExceptionHandler(e.Exception);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fatal Non-UI Error. " +
                    "Could not write the error to the event log. Reason: " + ex.Message,
                    "Fatal UI Error");
            }
            finally
            {
                //This is to completely kill the process if there is
                //any blocking thread that may allow the process to stay
                //open in the background after it fails.
                if (closeApplication)
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Marshals the error to the dispatcher when one exists and the current thread is a
        /// different one. The finally block kills the process whatever happened.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception exc = e.ExceptionObject as Exception;
                if (Application.Current != null && Thread.CurrentThread != Application.Current.Dispatcher.Thread)
                    Application.Current.Dispatcher.Invoke(new Action(() => ExceptionHandler(exc)));
                else
                    ExceptionHandler(exc);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fatal Non-UI Error. " +
                    "Could not write the error to the event log. Reason: " + ex.Message,
                    "Fatal Non-UI Error");
            }
            finally
            {
                //This is to completely kill the process if there is
                //any blocking thread that may allow the process to stay
                //open in the background after it fails.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Cuts the assembly location at its last backslash, so a location such as
        /// C:\App\Editor.exe gives C:\App, and a location without a backslash gives an empty
        /// string.
        /// </summary>
        public static string AppDirectory
        {
            get
            {
                if (Assembly.GetExecutingAssembly().Location.LastIndexOf("\\") >= 0)
                {
                    return Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf("\\"));
                }
                else
                {
                    return "";
                }
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
        }

        /// <summary>
        /// Filled with the usage text when ParseArgument fails to parse the command line.
        /// </summary>
        private static string _argumentMessage= null;
        public static string ArgumentMessage
        {
            get
            {
                return _argumentMessage;
            }
            set
            {
                _argumentMessage = value;
            }
        }

        /// <summary>
        /// Option model for the CommandLine parser: -u update location, -t temporary flag, -f file,
        /// and up to three positional file names.
        /// </summary>
        public sealed class Options
        {
            static readonly HeadingInfo _headingInfo = new HeadingInfo(Assembly.GetExecutingAssembly().GetName().Name,
                    Assembly.GetExecutingAssembly().GetName().Version.ToString());

            [Option('u', "updateLocation", HelpText = "Update location (for netsparkle).")]
            public string UpdateLocation { get; set; }

            [Option('t', "temp", DefaultValue = false,
                 HelpText = "Open file as temporary (file marked as new).")]
            public bool Temporary { get; set; }

            [Option('f', "file",
            HelpText = "File to open (encnl, owl, rdf,...)")]
            public string fileName { get; set; }


            /// <summary>
            /// At most three positional values are accepted; ParseArgument reads only the first of
            /// them.
            /// </summary>
            [ValueList(typeof(List<string>), MaximumElements = 3)]
            public IList<string> Filenames { get; set; }

            /// <summary>
            /// Builds the help screen from the option attributes; the HelpText object is converted
            /// to a string on return.
            /// </summary>
            [HelpOption]
            public string GetUsage()
            {
                HelpText help = new HelpText();
                help.Heading = _headingInfo;
                help.Copyright = new CopyrightInfo("Examplesoft", 2010, 2012, 2013, 2014, 2015, 2016);
                help.AdditionalNewLineAfterOption = true;
                help.AddDashesToOption = true;
                
                help.AddPreOptionsLine("\n\n\nLordario Fluent Editor command line arguments usage: ");
                help.AddPreOptionsLine("Usage: "+ Assembly.GetExecutingAssembly().GetName().Name);
                help.AddOptions(this);
                return help;
            }
        }

    }
}
