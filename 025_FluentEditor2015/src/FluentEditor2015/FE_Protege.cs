/*
 * Handles the editor's side of a TCP exchange with Protege: sending export and import requests to
 * Protege, and answering requests that Protege sends back. Class_FE_Protege.startThread records
 * the button type and runs process on one background thread per instance. process picks a
 * TcpClient from the connection dictionary shared through FluentEditor2Window.ProtegeServerMgr,
 * launching Protege through executeProtege when none exists, and then trades XML commands through
 * subProcess, which sends one message, waits for one reply and passes it to checkResponseMessage.
 * Class_Protege_FE handles the other direction, turning a decoded command dictionary into a reply
 * through proceedCmdInFE. Every message box here is shown through the window's Dispatcher, because
 * the work runs off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using FluentEditorKeyMakerLibrary;
using System.IO;
using Lordario.CNL;
using CNLEditor;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;

namespace FluentEditor2015
{
    /// <summary>
    /// This sends commands from FE to the Protege side
    /// </summary>
    public class Class_FE_Protege : ClassForProtege
    {
        /// <summary>
        /// Suffix for worker thread names, raised after each start. It is an instance field, so
        /// numbering starts at 0 again for each new Class_FE_Protege.
        /// </summary>
        private int count = 0;
        protected static object FEProtegeMonitor = new object();
        /// <summary>
        /// Static, so one lock covers every instance. It makes startThread's alive-check and start
        /// a single step, and it guards the cleanup in process's catch block.
        /// </summary>
        public static object startThreadLock = new object();

        /// <summary>
        /// Static and shared by all instances. The constructor and process both overwrite it from
        /// FluentEditor2Window.ProtegePath, so the most recent read applies everywhere, including
        /// executeProtege and the plugin checks.
        /// </summary>
        protected static string protege_Path;

        // thread to process parameter
        protected Thread thread;
        /// <summary>
        /// Connection chosen by process from the manager's dictionary. This class disposes it only
        /// when GetState rejects it or when an exception ends process.
        /// </summary>
        TcpClient client;
        FluentEditor2Window wnd;
        protected CNLTools tools;
        /// <summary>
        /// Opened from client only after a valid connection is found. subProcess reads and writes
        /// it, so subProcess depends on process having set it first.
        /// </summary>
        protected NetworkStream stream;
        /// <summary>
        /// Prefix of the editor's Protege plugin JAR names. A name that also continues with
        /// afterBeta24BaseName marks the after-Beta24 package in isProtegePluginMissing.
        /// </summary>
        private string protegeFePluginJarName = "org.protege.fluenteditor2014";
        private string afterBeta24BaseName = "-ProtegeBeta24Up";

        public Class_FE_Protege(FluentEditor2Window wnd)
        {
            this.wnd = wnd;
            this.tools = wnd.tools;
            
            
            protege_Path = FluentEditor2Window.ProtegePath;
        }

        /// <summary>
        /// Runs on the thread created by startThread, in three phases. First it makes sure at least
        /// one connection exists: import gives up with a warning, while export waits, then launches
        /// Protege and polls for it. Next it chooses and validates a connection. Last it sends the
        /// export or import command. Any exception is shown to the user, and the current connection
        /// is then closed and removed.
        /// </summary>
        public override void process()
        {
            string wndID = null;
            try
            {
                // Identifier that pairs this editor window with a Protege connection. Values in
                // the manager's dictionary are such IDs, and an empty string marks a connection
                // not yet paired.
                wndID = wnd.FE_Protege_Conn_ID;

                bool result = false;
                int cnt = getTotalProtegeConnCnt();
                bool isOpening = false;
                bool isUsingThisWindow = true;

                // Repeats until a connection passes GetState, or until Protege has been launched
                // in this call. After a launch only one more selection round is made before giving
                // up.
                do
                {
                    if (cnt == 0)
                    {
                        // Import never launches Protege, because a fresh Protege would have no
                        // ontology to import from.
                        if (BtnType == ButtonType.Import)
                        {
                            wnd.Dispatcher.BeginInvoke
                            (
                                new Action(
                                    () =>
                                    {
                                        MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                                        MessageBox.Show(wnd,
                                        "Cannot import from Protege. \nPlease check if Protege is running and loaded with an ontology file.",
                                        "Cannot import from Protege",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Warning);
                                    }
                                )
                            );
                            return;
                        }
                        // The 2 s pause lets a connection that registers in the meantime be used
                        // instead of starting another Protege.
                        Thread.Sleep(2000);
                        if ((cnt = getTotalProtegeConnCnt()) == 0)
                        {
                            // Re-read so that a path changed in the options after construction is
                            // the one launched.
                            protege_Path = FluentEditor2Window.ProtegePath;

                            // execute Protege
                            bool isProtegeExecuted = executeProtege();
                            if (!isProtegeExecuted)
                            {
                                throw new Exception("Error occured during the attempt to execute Protege. \nPlease check if the settings are valid in File > Options > Plug-ins.");
                            }
                            int waitCnt = 0;
                            // Polls at most 5 times with 6 s sleeps, about 30 s in all, and stops
                            // early once a connection appears. If none appears, cnt stays 0 and,
                            // as isOpening is set, the outer loop ends with result false.
                            while ((cnt = getTotalProtegeConnCnt()) == 0 && waitCnt < 5)
                            {
                                Thread.Sleep(6 * 1000);
                                waitCnt++;
                            }
                            isOpening = true;
                        }
                    }

                    if (cnt > 0)
                    {
                        // Counts validation attempts in the inner loop. Example: with 3
                        // connections, if the first fails it is removed, so cnt becomes 2 and
                        // trialCnt 1, and another is tried; if that fails too, cnt becomes 1 and
                        // the loop stops, leaving the outer loop to continue.
                        int trialCnt = 0;
                        // Each round holds ProtegeServer_Manager.lockConn, so choosing, claiming
                        // and removing entries see one consistent dictionary. Preference order:
                        // the connection already paired with wndID, then an unpaired one (value
                        // ""), then, for export only, any connection.
                        do
                        {
                            // check the connection state of the client
                            // lock the list instance
                            lock (ProtegeServer_Manager.lockConn)
                            {
                                // ITS NOT NECESSARY TO HAVE CORRESPONDING PROTEGE CONN!
                                if (FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn()
                                    .ContainsValue(wndID))
                                {
                                    // if the Protege for corresponding docID exists, try connecting to the one.
                                    client = FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn()
                                        .FirstOrDefault(x => x.Value == wndID).Key;
                                    isUsingThisWindow = true;
                                }
                                else if (FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn().Values.Contains(""))
                                {
                                    // Claims an unpaired connection by writing this window's ID as
                                    // its value, so later rounds find it through the first branch.
                                    client = FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn()
                                        .FirstOrDefault(x => x.Value == "").Key;
                                    FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn()[client] = wndID;
                                    isUsingThisWindow = true;
                                }
                                else
                                {
                                    if (BtnType == ButtonType.Import)
                                    {
                                        wnd.Dispatcher.BeginInvoke
                                        (
                                            new Action(
                                                () =>
                                                {
                                                    MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                                                    MessageBox.Show(wnd,
                                                    "There is no Protege window with the matching window ID. ",
                                                    "Cannot import from Protege",
                                                         MessageBoxButton.OK,
                                                         MessageBoxImage.Warning);
                                                }
                                            )
                                        );
                                        return;
                                    }
                                    // Export fallback: takes the first key in the dictionary's
                                    // enumeration order, which Dictionary does not guarantee.
                                    client = FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn().Keys.First();
                                    // False makes the export branch skip AskStatus and send the
                                    // ontology straight to a new Protege window.
                                    isUsingThisWindow = false;
                                }

                                // check if the connection is vaild
                                try
                                {
                                    // A GetState exception counts the same as an invalid
                                    // connection.
                                    result = GetState(client);
                                }
                                catch (Exception)
                                {
                                    result = false;
                                }


                                trialCnt++;

                                // if the connection is not valid remove it.
                                if (!result)
                                {
                                    // On failure the stream is closed, the client is disposed and
                                    // the entry is removed. cnt is then recounted, so the retry
                                    // condition uses the smaller total.
                                    if (stream != null)
                                        stream.Close();
                                    if (client != null)
                                        ClientDisposer.disposeClient(client);
                                    FluentEditor2Window.ProtegeServerMgr.removeConn(client, wndID);
                                    cnt = getTotalProtegeConnCnt();
                                }
                            }

                        }
                        while (!result && (cnt > 1 && trialCnt < cnt));
                    }
                } while (!isOpening && !result);

                // Reaching here with result false means Protege was launched in this call and
                // still gave no valid connection.
                if (!result)
                {
                    throw new TimeoutException("Timeout while attempting to executing Protege. Please try again. \nIf it still throws timeout, run Protege with the plugin manually.");
                }

                // All later sendData and receiveData calls in this run use this stream, through
                // subProcess or directly.
                stream = client.GetStream();

                switch (BtnType)
                {
                    case ButtonType.Export:
                        {
                            // With no paired connection, the export goes out as SendFile with
                            // "NewWindow" and no status question.
                            if (!isUsingThisWindow)
                            {
                                string OWLCmd = getOWLonFE(wnd);
                                subProcess("FECommand", "SendFile", OWLCmd, "NewWindow", wnd.FE_Protege_Conn_ID);
                            }
                            else
                            {
                                // The answer comes from checkResponseMessage: IsEmpty gives
                                // "Overwrite", IsNotEmpty gives the user's Overwrite, NewWindow or
                                // Cancelled, ErrorOccured gives "Error", and every other reply
                                // gives null.
                                string selecttedOption = subProcess("FECommand", "AskStatus", "", "", wnd.FE_Protege_Conn_ID);

                                // if all process goes well, it should return "Overwrite" "NewWindow" or Error
                                if (selecttedOption != null && !selecttedOption.Equals("Cancelled") && !selecttedOption.Equals("Error"))
                                {
                                    if (selecttedOption.Equals("Overwrite") && !isUsingThisWindow)
                                    {
                                        // if (user selects overwrite AND Protege for current FE_Win does not exists (e.g. no connection) 
                                        // Set FluentEditor window with FE_Protege_Conn_ID identifier to null, since this publishing process will create new protege conn with overwrite command
                                        string connFEProtegeIdentifier = FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn()[client];
                                        // lock the list instance
                                        lock (wnd.lockForWndID)
                                        {
                                            App.getFEWindowWithID(wndID).FE_Protege_Conn_ID = null;
                                            wnd.FE_Protege_Conn_ID = FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn()[client];
                                        }
                                        wndID = wnd.FE_Protege_Conn_ID;
                                    }
                                    string OWLCmd = getOWLonFE(wnd);
                                    // The chosen option travels with the OWL text, so Protege
                                    // knows whether to replace its current window or open another.
                                    subProcess("FECommand", "SendFile", OWLCmd, selecttedOption, wnd.FE_Protege_Conn_ID);
                                }
                                else if (selecttedOption.Equals("Cancelled"))
                                {
                                    // A cancel is sent as a FileSent_Cancelled message and no
                                    // reply is read. Class_Protege_FE.subProcess sends none for
                                    // this command.
                                    string command = composeCommand("FECommand", "FileSent_Cancelled", "", selecttedOption, wnd.FE_Protege_Conn_ID);
                                    sendData(stream, command);
                                }
                            }
                            break;
                        }

                    case ButtonType.Import:
                        {
                            // The reply, Import_FileSent, is loaded into this window by
                            // checkResponseMessage before the success message appears.
                            subProcess("FECommand", "Import", "", "", wnd.FE_Protege_Conn_ID);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // Timeouts show only their message. Other exceptions also show source, stack trace
                // and target site to aid diagnosis.
                wnd.Dispatcher.BeginInvoke
                        (
                            new Action(
                                () =>
                                {
                                    MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                                    if (e is TimeoutException)
                                    {
                                        MessageBox.Show(wnd,
                                        e.Message,
                                        "Connection Timeout",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Warning);
                                    }
                                    else
                                    {
                                        MessageBox.Show(wnd,
                                        e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n" + e.TargetSite,
                                        "ERROR",
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Error);
                                    }
                                }
                            )
                        );

                // Takes the same lock as startThread, then closes the stream, disposes the client
                // and drops its dictionary entry, so a failed connection is not chosen again.
                lock (startThreadLock)
                {
                    if (client != null)
                    {
                        if (stream != null)
                            stream.Close();
                        ClientDisposer.disposeClient(client);

                        // should keep the FE_Prtoege_Conn_ID in the Dictionary to be removed when the conn is dispose in FE server side.
                        FluentEditor2Window.ProtegeServerMgr.removeConn(client, wndID);
                    }
                }
            }
        }

        /// <summary>
        /// One request and reply round trip on stream. It blocks in receiveData until Protege
        /// answers, and returns checkResponseMessage's answer, which is null for replies that only
        /// show a message.
        /// </summary>
        public string subProcess(string rootName, string commandName, string contents, string wndOption, string wndID)
        {
            // build XML command to be sent to Protege side
            string command = composeCommand(rootName, commandName, contents, wndOption, wndID);
            sendData(stream, command);

            XDocument xDoc = receiveData(stream);
            Dictionary<string, string> dicData = decomposeCommand(xDoc);
            string checkResult = checkResponseMessage(dicData);
            return checkResult;
        }

        /// <summary>
        /// Counts every connection, paired or not. It reads the shared dictionary without taking
        /// lockConn.
        /// </summary>
        public int getTotalProtegeConnCnt()
        {
            return FluentEditor2Window.ProtegeServerMgr.getDicProtegeConn().Count;
        }

        /// <summary>
        /// Allows only one worker per instance. While the previous thread is alive, it shows a busy
        /// warning and starts nothing, leaving BtnType unchanged. The thread is a background
        /// thread, so it will not keep the application alive on exit.
        /// </summary>
        public void startThread(bool isExport)
        {
            lock (startThreadLock)
            {
                if (thread != null && thread.IsAlive)
                {
                    this.wnd.Dispatcher.BeginInvoke
                        (
                            new Action(
                                () =>
                                {
                                    MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                                    MessageBox.Show(wnd, "FE is busy sending a command to Protege. Please wait until this job finishes.", "Cannot send a file to Protege.",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            )
                        );
                }
                else
                {
                    if (isExport)
                        this.BtnType = ButtonType.Export;
                    else
                        this.BtnType = ButtonType.Import;

                    this.thread = new Thread(new ThreadStart(process));
                    this.thread.IsBackground = true;
                    this.thread.SetApartmentState(ApartmentState.STA);
                    // Names run THREAD_FE_Client_0, THREAD_FE_Client_1 and so on, per instance.
                    thread.Name = "THREAD_FE_Client_" + count;
                    thread.Start();
                    this.count++;   
                }
            }
        }


        /// <summary>
        /// Turns one Protege reply into user feedback and an answer string. A reply without a
        /// WindowID key throws. Otherwise the target is always this window, whatever the ID's
        /// value. Replies that only inform use BeginInvoke and return null. ErrorOccured and
        /// IsNotEmpty use Invoke, so the worker waits for the dialog before the answer is returned.
        /// </summary>
        public string checkResponseMessage(Dictionary<string, string> dicData)
        {
            FluentEditor2Window target;
            
            string answer = null;

            if (dicData.ContainsKey("WindowID"))
            {
                target = wnd;
            }
            else
            {
                throw new Exception("No window ID is given from the sender.");
            }
            if (dicData != null)
            {
                string command = dicData["Name"];
                string contents = dicData["Content"];

                if (command.Equals("FileSent_Success"))
                {
                    this.wnd.Dispatcher.BeginInvoke
                        (
                            new Action(
                                () =>
                                {
                                    target.Activate();
                                    MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                    MessageBox.Show(target, "FE succefully sent a file to Protege. \n" + "Message:" + contents, "SUCCESS",
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            )
                        );
                }
                else if (command.Equals("FileSent_Fail"))
                {
                    this.wnd.Dispatcher.BeginInvoke
                        (
                            new Action(
                                () =>
                                {
                                    target.Activate();
                                    MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                    MessageBox.Show(target, "FE failed to send a file to FE. \n" + "Message:" + contents, "FAIL",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            )
                        );
                }
                else if (command.Equals("ErrorOccured"))
                {
                    // Invoke blocks the worker until the dialog closes, so answer is "Error" by
                    // the time the method returns.
                    this.wnd.Dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                target.Activate();
                                MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                MessageBox.Show(target, "Error occured on Protege side while processing your request. \n" + "Message:" + contents, "FAIL",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                answer = "Error";
                            }
                        ));
                }
                else if (command.Equals("IsEmpty"))
                {
                    answer = "Overwrite";
                }
                else if (command.Equals("IsNotEmpty"))
                {
                    // Filled in inside the Invoke call and read afterwards. Yes gives Overwrite,
                    // No gives NewWindow, and Cancel or closing the dialog gives Cancelled.
                    MessageBoxResult result = MessageBoxResult.None;
                    this.wnd.Dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                target.Activate();
                                MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                result = MessageBox.Show(target, "A file is loaded in the Protege window. Overwrite in the same window?", "Select for a further process",
                                    MessageBoxButton.YesNoCancel, MessageBoxImage.Information);
                            }
                        ));

                    if (result == MessageBoxResult.Yes)
                    {
                        answer = "Overwrite";
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        answer = "NewWindow";
                    }
                    else
                    {
                        answer = "Cancelled";
                    }
                }
                else if (command.Equals("Import_FileSent"))
                {
                    // Loads the received OWL text into this window before the success message is
                    // queued. An exception here reaches process's catch block, so no success
                    // message is shown.
                    readFileFromProtege(contents, dicData["WindowID"],"", wnd, tools);
                    
                    this.wnd.Dispatcher.BeginInvoke
                       (
                           new Action(
                               () =>
                               {
                                   target.Activate();
                                   MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                   MessageBox.Show(target, "Successfully imported the ontology from Protege.", "SUCCESS",
                                       MessageBoxButton.OK, MessageBoxImage.Information);
                               }
                           )
                       );
                }
                else if (command.Equals("Import_EmptyFile"))
                {
                    this.wnd.Dispatcher.BeginInvoke
                       (
                           new Action(
                               () =>
                               {
                                   target.Activate();
                                   MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                   MessageBox.Show(target, "There is no file to import on Protege side. " + contents, "Information",
                                       MessageBoxButton.OK, MessageBoxImage.Information);
                               }
                           )
                       );
                }
                else if (command.Equals("Import_NoWindow_WithMatchingID"))
                {
                    this.wnd.Dispatcher.BeginInvoke
                       (
                           new Action(
                               () =>
                               {
                                   target.Activate();
                                   MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                   MessageBox.Show(target, "There is no Protege window with the same WindowID. \n" + contents, "Information",
                                       MessageBoxButton.OK, MessageBoxImage.Information);
                               }
                           )
                       );
                }
                else
                {
                    this.wnd.Dispatcher.BeginInvoke
                      (
                          new Action(
                              () =>
                              {
                                  target.Activate();
                                  MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                  MessageBox.Show(target, "Invalid command [" + command + "]. Please check the command name.  \n" + "Message:" + contents, "FAIL",
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                              }
                          )
                      );
                }
            }
            else
            {
                this.wnd.Dispatcher.BeginInvoke
                    (
                        new Action(
                            () =>
                            {
                                target.Activate();
                                MessageBoxHelper.PrepToCenterMessageBoxOnForm(target);
                                MessageBox.Show(target, "Invalid file. Please check the file.", "FAIL",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        )
                    );
            }
            return answer;
        }
        

        /// <summary>
        /// Returns true once a launch has been started, not once Protege has connected; process
        /// polls separately for that. Returns false when the path is empty, the folder lacks
        /// run.bat, plugins, bundles or bin, or anything in the launch throws. Before launching it
        /// may start the plugin copier.
        /// </summary>
        public bool executeProtege()
        {
            bool result = false;
            if (protege_Path == null || protege_Path.Equals(""))
            {
                this.wnd.Dispatcher.BeginInvoke
                (
                    new Action(
                        () =>
                        {
                            MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                            MessageBox.Show(wnd, "Cannot find Protege. \n" + "Please set the Protege path in \nFile > Options > Plug-ins > Protege Path.",
                            "Cannot find Protege", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    )
                );

                return result;
            }
            else
            {
                if (File.Exists(protege_Path + "\\run.bat") && Directory.Exists(protege_Path + "\\plugins") &&
                    Directory.Exists(protege_Path + "\\bundles") && Directory.Exists(protege_Path + "\\bin"))
                {
                    try
                    {
                        // With OWLAPIOverwrite on, every local plugin file is checked and the user
                        // is asked first. A "NO" also turns the setting off and saves it, so later
                        // runs check only the versioned JARs and copy with "NO".
                        if (isProtegePluginMissing() && Properties.Settings.Default.OWLAPIOverwrite)
                        {
                            string userAnswer = "";

                            // Invoke keeps the worker waiting until the user answers, so
                            // userAnswer is set before copyPlugin runs.
                            wnd.Dispatcher.Invoke(
                            new Action(
                            () =>
                            {
                                MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                                MessageBoxResult answer = MessageBox.Show("Protege Plug-in is not installed or needs to be updated. Installation will be proceessed by CopyPluginToProtege.exe. \n" +
                                "During the installation, in order to improve FE<->Protege interoperability we want to modify Protégé binaries. \n" +
                                "This task is not mandatory but recommened. Do you agree?", "Replacing OWL API JAR File during Plug-in Installation", MessageBoxButton.YesNo,
                                MessageBoxImage.Warning);
                                if (answer == MessageBoxResult.Yes)
                                {
                                    userAnswer = "YES";
                                }
                                else
                                {
                                    userAnswer = "NO";
                                    Properties.Settings.Default.OWLAPIOverwrite = false;
                                    Properties.Settings.Default.Save();
                                }

                            }));

                            copyPlugin(userAnswer);
                        }
                        else if (isProtegePluginMissing(false) && !Properties.Settings.Default.OWLAPIOverwrite)
                        {
                            // copy without overwritting the jar
                            copyPlugin("NO");
                        }
                        // if Protege.exe is copied (checking Beta version)
                        // FE should initiate it with Protege.exe rather than run.bat
                        if (File.Exists(protege_Path + "\\Protege.exe"))
                        {
                            Process process = new Process();

                            // Configure the process using the StartInfo properties.
                            process.StartInfo.FileName = protege_Path + "\\Protege.exe";

                            process.Start();
                        }
                        else
                        {
                            ExecuteBatchFile(protege_Path, "run.bat");
                        }
                        // Set only if neither plugin copying nor starting the process threw.
                        result = true;
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                }
                else
                {
                    this.wnd.Dispatcher.BeginInvoke
                        (
                            new Action(
                                () =>
                                {
                                    MessageBoxHelper.PrepToCenterMessageBoxOnForm(wnd);
                                    MessageBox.Show(wnd, "Invalid Protege path. \n" + "Please check if the given path in \nFile > Options > Plug-ins > Protege Path is valid.",
                                    "Invalid Protege path", MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                            )
                        );
                }
            }

            return result;

        }

        // copy either Beta25 or Beta24 Plugin with considering option wheteher override OWL API jar or not
        public void copyPlugin(string userAnswer)
        {
            // Example: userAnswer "YES", an after-Beta24 install and path C:\Protege give the
            // arguments YES "True" "C:\Protege", since the bool turns into True or False.
            string parameter = userAnswer + " \"" + isProtegeAfterBeta24() + "\""+ " \"" + protege_Path + "\"";
            // start CopyPlugin
            Process.Start("CopyPluginToProtege.exe", parameter); 
                                    
        }


        // this is temporal code, until we find beta 25 plugin
        private bool isProtegeAfterBeta24()
        {
            // An install whose plugins folder has this JAR counts as not after Beta24. Any other
            // install, including one whose plugins folder lacks the JAR, counts as after Beta24.
            if (File.Exists(Path.Combine(protege_Path, "plugins", "org.protege.editor.owl.rdf.jar")))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computed on the first call and shared by all instances. It ends with a separator, so
        /// stripping it from a full path leaves the bare file name.
        /// </summary>
        static string local_FE_jar_path = null;


        /// <summary>
        /// Sorts the local plugin files into three groups: the after-Beta24 JAR, the plain editor
        /// JAR and all other files. It picks the groups the detected Protege version needs, then
        /// returns true as soon as any of those names is missing from Protege's plugins folder.
        /// With checkAllPlugin false, only files matching the prefix and "*.jar" are listed, so the
        /// third group stays empty.
        /// </summary>
        public bool isProtegePluginMissing(bool checkAllPlugin = true)
        {
            if (local_FE_jar_path == null)
                local_FE_jar_path = Path.Combine(ProtegeOptionManager.getFEInstalledPath(), "ProtegePluginJars") + Path.DirectorySeparatorChar;

            string[] fileEntries = null;
            List<string> storeFileNamesInFolder = new List<string>();

            // check if all the files in the ProtegePlugin directory are exists in Protege-plugin dir or not 
            if(checkAllPlugin)
                 fileEntries = Directory.GetFiles(local_FE_jar_path);
            // check if version packages such as -Protege-Beta24UP exists
            else 
                fileEntries = Directory.GetFiles(local_FE_jar_path, protegeFePluginJarName + "*.jar");


            // If several files match a group, the last one enumerated is kept.
            string foundAfterBeta24JarFileNameIndividualPacakge = "";
            string fileNameWithoutProtege24 = "";
            foreach (string fileName in fileEntries)
            {
                // Example: "...\ProtegePluginJars\x.jar" becomes "x.jar" once the cached folder
                // path is removed.
                string fileNameModified = fileName.Replace(local_FE_jar_path, string.Empty);

                // check if the file is the JAR file with -Protege-Beta24UP
                if (fileNameModified.StartsWith(protegeFePluginJarName + this.afterBeta24BaseName))
                {
                    foundAfterBeta24JarFileNameIndividualPacakge = fileNameModified;
                }
                else if (fileNameModified.StartsWith(protegeFePluginJarName))
                {
                    fileNameWithoutProtege24 = fileNameModified;
                }
                else
                {
                    storeFileNamesInFolder.Add(fileNameModified);
                }
            }

            // store all the files that need to be compared with 
            List<string> CheckTargetFileNames = new List<string>();

            string refPath = Path.Combine(protege_Path, "plugins") + Path.DirectorySeparatorChar;

            // if FE integration version is afterBeta_24
            if (isProtegeAfterBeta24())
            {
                CheckTargetFileNames.Add(foundAfterBeta24JarFileNameIndividualPacakge);
            }
            // if FE integration version is Beta_2* or Final
            else
            {
                CheckTargetFileNames.Add(fileNameWithoutProtege24);
                CheckTargetFileNames.AddRange(storeFileNamesInFolder);
            }

            // compare
            bool result = false;

            foreach (string fileName in CheckTargetFileNames)
            {
                if (!File.Exists(refPath + fileName))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Starts cmd.exe with /C and the batch file's full path. The working directory is set to
        /// the Protege folder, so relative paths in the batch file resolve there. It returns
        /// without waiting for the batch to finish.
        /// </summary>
        public static void ExecuteBatchFile(string path, string batchFile)
        {
            ProcessStartInfo info = new ProcessStartInfo();

            info.WorkingDirectory = path;

            info.FileName = "cmd.exe";

            info.Arguments = "/C \"" + '"' + path + '\\' + batchFile + '"';
            Process.Start(info);
        }
    }

    /// <summary>
    /// This processes commands received from the Protege side
    /// </summary>
    public class Class_Protege_FE : ClassForProtege
    {
        /// <summary>
        /// Static, so commands arriving on different Protege connections are handled one at a time.
        /// </summary>
        protected static object FEProtegeMonitor = new object();

        /// <summary>
        /// Connection supplied by the caller. Its stream is opened lazily by process on first use.
        /// </summary>
        TcpClient client;
        CNLTools tools;
        protected NetworkStream stream;

        public Class_Protege_FE(TcpClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Closes the stream if it was opened, then disposes the client.
        /// </summary>
        public void disposeAllConnections()
        {
                if (stream != null)
                    stream.Close();
                if (client != null)
                    ClientDisposer.disposeClient(client);
        }

        /// <summary>
        /// Left empty: incoming commands are handled by the overload that takes the decoded
        /// dictionary.
        /// </summary>
        public override void process()
        {
        }

        /// <summary>
        /// Handles one command already decoded by the caller. When that command is AskStatus, the
        /// status reply is sent and one more message is read from the same stream, the follow-up
        /// SendFile or FileSent_Cancelled, mirroring the export steps in Class_FE_Protege.process.
        /// </summary>
        public void process(Dictionary<string, string> _dicData)
        {
            try
            {
                if (stream == null)
                    stream = client.GetStream();

                lock (FEProtegeMonitor)
                {
                    string windowID = "";
                    if (_dicData != null && _dicData.ContainsKey("WindowID"))
                    {
                        windowID = _dicData["WindowID"];
                    }
                    try
                    {
                        // subProcess returns the incoming command's Name, so this tests what
                        // Protege asked, not what was answered.
                        if (subProcess(_dicData).Equals("AskStatus")) // if receiving "Export" command
                        {
                            // client sends status to the FE then FE will receive the status from protege.
                            XDocument xDoc = receiveData(stream);
                            Dictionary<string, string> dicData = decomposeCommand(xDoc);
                            subProcess(dicData);
                        }
                    }
                    catch (Exception e)
                    {
                        // If the connection still passes GetState, Protege is told with
                        // ErrorOccured, and the thread waits 2 s before the rethrow leads to the
                        // stream being closed. A failure while sending is ignored.
                        if (GetState(client) && stream != null)
                        {
                            try
                            {
                                string errorMsgToBeSent = composeCommand("FEResult", "ErrorOccured", e.Message, "Error", windowID);
                                sendData(stream, errorMsgToBeSent);
                                Thread.Sleep(2000);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // A bare exception is thrown so that the outer catch closes the stream;
                        // the original error goes no further.
                        throw new Exception();
                    }
                }
            }
            catch (Exception)
            {
                // Only the stream is closed here; the client itself is not disposed.
                if (client != null && stream != null)
                    stream.Close();
            }
        }


        /// <summary>
        /// Runs the command and sends its result back as an FEResult message, except for
        /// FileSent_Cancelled, for which Protege's side reads no reply. Returns the incoming
        /// command name, not the reply's.
        /// </summary>
        public string subProcess(Dictionary<string, string> dicData)
        {
            Dictionary<string, string> returnResult = proceedCmdInFE(dicData);

            string fileCommand = returnResult["Name"];
            string fileContents = returnResult["Content"];
            string fileEncOption = returnResult["FileOpeningOption"];
            string wndID = returnResult["WindowID"];

            if (!fileCommand.Equals("FileSent_Cancelled"))
            {
                string command = composeCommand("FEResult", fileCommand, fileContents, fileEncOption, wndID);

                sendData(stream, command);
            }

            return dicData["Name"];

        }

        /// <summary>
        /// Builds a reply that always has the four keys Name, Content, WindowID and
        /// FileOpeningOption. Import with no matching window returns early with
        /// Import_NoWindow_WithMatchingID. SendFile loads the file, AskStatus and Import check
        /// whether the editor text is empty, FileSent_Cancelled is echoed, and a null input gives
        /// FileSent_Fail. Any other command leaves Name empty.
        /// </summary>
        public Dictionary<string, string> proceedCmdInFE(Dictionary<string, string> dicData)
        {
            string fileCommand = "";
            string fileContents = "";
            string fileEncOption = "";
            string wndID = "";
            Dictionary<string, string> returnResult = new Dictionary<string, string>();
            bool windowEmpty = false;
            FluentEditor2Window targetWnd = null;

            if (dicData != null)
            {
                string command = dicData["Name"];
                string contents = dicData["Content"];
                string openingOption = dicData["FileOpeningOption"];
                wndID = dicData["WindowID"];
                
                if (command.Equals("Import")) // if the FE window is not found ask the user to save the file.
                {
                    if (!App.findFEWindowWithID(wndID))
                    {
                        fileCommand = "Import_NoWindow_WithMatchingID";
                        fileContents = "Cannot import from FluentEditor as there is no FluentEditor window with the maching window ID.";

                        returnResult.Add("Name", fileCommand);
                        returnResult.Add("Content", fileContents);
                        returnResult.Add("WindowID", wndID);
                        returnResult.Add("FileOpeningOption", fileEncOption);
                        return returnResult;
                    }
                }

                targetWnd = App.getFEWindowWithID(wndID);

                if (command.Equals("SendFile"))
                {
                    try
                    {
                        // The returned flag is kept in windowEmpty; when true, the window's ID is
                        // reset after the reply is built.
                        windowEmpty = readFileFromProtege(contents, wndID, openingOption, targetWnd, tools);
                        fileCommand = "FileSent_Success";
                        fileContents = "Successfully received the file from Protege.";
                    }
                    catch (Exception)
                    {
                        fileCommand = "FileSent_Fail";
                        fileContents = "Failed to receive the file from Protege.";
                    }
                }
                else if (command.Equals("AskStatus"))
                {
                    // An empty editor text means IsEmpty, which the sender maps to Overwrite
                    // without asking the user.
                    if (targetWnd.CnlEditorControl.Text == "")
                    {
                        fileCommand = "IsEmpty";
                        fileContents = "The window is empty now.";
                    }
                    else
                    {
                        fileCommand = "IsNotEmpty";
                        fileContents = "The window is loaded with some file.";
                    }
                }
                else if (command.Equals("Import"))
                {
                    if (targetWnd.CnlEditorControl.Text != "")
                    {
                        fileCommand = "Import_FileSent";
                        fileContents = getOWLonFE(targetWnd);
                    }
                    else
                    {
                        fileCommand = "Import_EmptyFile";
                        fileContents = "There is no file to send.";
                    }
                }
                else if (command.Equals("FileSent_Cancelled"))
                {
                    fileCommand = "FileSent_Cancelled";
                }

                // The incoming opening option is echoed into the reply.
                fileEncOption = openingOption;
            }
            else
            {
                fileCommand = "FileSent_Fail";
                fileContents = "Failed to read the receive file from Protege. The file is corrupted.";
            }

            returnResult.Add("Name", fileCommand);
            returnResult.Add("Content", fileContents);
            returnResult.Add("WindowID", wndID);
            returnResult.Add("FileOpeningOption", fileEncOption);

            // Runs after the reply dictionary is complete, so the reply still carries the old
            // window ID.
            if (windowEmpty)
            {
                // this will reset FE_Protege_IDnentifier 
                App.resetThisWndID(wndID, targetWnd);
            }

            return returnResult;
        }

    }

    /// <summary>
    /// This is a server running in FE and achieve messages from connection to Protege
    /// </summary>
    public class Interface_ProtegeServer : ClassForProtege
    {
        public Interface_ProtegeServer()
        {
        }

        public override void process()
        {
            // not implemented 
        }
    }

    /// <summary>
    /// TcpListener that exposes whether it has started listening
    /// </summary>
    class TcpListenerEx : TcpListener
    {
        /// <summary>
        /// Both constructors pass straight through to the matching TcpListener constructors.
        /// </summary>
        public TcpListenerEx(IPEndPoint localEP)
            : base(localEP)
        {
        }

        public TcpListenerEx(IPAddress localaddr, int port)
            : base(localaddr, port)
        {
        }

        /// <summary>
        /// TcpListener.Active is protected; this property makes it publicly readable, so callers
        /// can see whether the listener has been started.
        /// </summary>
        public bool Active
        {
            get { return base.Active; }
        }
    }


    // namespace Server END
}
