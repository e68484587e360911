/*
 * Exchanges XML command messages with a Protege client over a TCP stream and moves ontology
 * content between it and FluentEditor windows. Each message is framed as a one-byte marker, a
 * four-byte length and a UTF-8 payload: sendData writes that frame and receiveData reads it back
 * into an XDocument. composeCommand and decomposeCommand convert between command fields and that
 * XML. readFileFromProtege loads received OWL text into a window, and getOWLonFE pulls the current
 * OWL out of one. Subclasses supply process and set BtnType to say whether they export or import.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.IO;
using Lordario;
using Lordario.CNL;
using Lordario.CNL.DL;
using System.Net.NetworkInformation;
using ARS = Lordario.ARS;

namespace FluentEditor2015
{
    public abstract class ClassForProtege
    {
        public enum ButtonType
        {
            Export,
            Import
        }

        public ClassForProtege()
        {
        }

        /// <summary>
        /// Implemented by each concrete exporter or importer to run its side of the exchange.
        /// </summary>
        public abstract void process();

        private ButtonType btnType;
        protected ButtonType BtnType
        {
            get { return this.btnType; }
            set { this.btnType = value; }
        }
        /// <summary>
        /// Sends the command through the TCP port stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="_cmd"></param>
        public void sendData(NetworkStream stream, string _cmd)
        {

            // A null command is rejected before any byte is written, so the stream never carries a
            // marker without a length.
            if (_cmd == null)
            {
                throw new Exception();
            }
            string sendme = _cmd;

            // Outgoing frames always use marker 0xA0; receiveData reads the length of a 0xA0 frame
            // without swapping its bytes.
            byte[] protegeDataType = { 0xA0 };
            stream.Write(protegeDataType, 0, 1);
            // Send size of FE data */
            byte[] array = System.Text.Encoding.UTF8.GetBytes(sendme);
            // BitConverter writes the int in host byte order, so the four length bytes follow the
            // machine's endianness.
            byte[] size = BitConverter.GetBytes(array.Length);
            stream.Write(size, 0, size.Length);
            // Send FE data */   
            stream.Write(array, 0, array.Length);
        }

        /// <summary>
        /// Gets the documents from the TCP port stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public XDocument receiveData(NetworkStream stream)
        {
            XDocument temp = null;
            //TIP: A bit tricky!! The protege client will send the packages in Big Endian because it's java, 
            //need to check if it's in LittleEndian or not so the BitConverter class will have bytes in the 
            //right order.

            //check what to expect: nothing(empty), LittleEndian or BigEndian
            int protegeDataType = stream.ReadByte();
            // Any other marker, including -1 from a closed stream, yields null instead of a
            // document.
            if (protegeDataType == 0xB0 || protegeDataType == 0xA0)
            {
                temp = new XDocument();
                // Read the size of data */
                byte[] count = new byte[4];
                int countRead = 0;
                // Read can return fewer bytes than asked, so this loops until all four length
                // bytes arrive, and fails if the stream ends first.
                while (countRead < count.Length)
                {
                    int n = stream.Read(count, countRead, count.Length - countRead);
                    if (n <= 0)
                    {
                        throw new EndOfStreamException();
                    }
                    countRead += n;
                }
                // A 0xB0 marker means the length arrived in the other byte order, so the four
                // bytes are reversed before BitConverter reads them.
                if (protegeDataType == 0xB0)
                {
                    // Need to convert from LittleEndian to BigEndian
                    Array.Reverse(count);
                }
                // And then read the data */
                int readSize = BitConverter.ToInt32(count, 0);
                // A zero or negative length skips the body and returns the empty XDocument created
                // above, not null.
                if (readSize > 0)
                {
                    using (MemoryStream data2 = new MemoryStream())
                    {
                        // The buffer is capped at 81920 bytes; for a 200000-byte payload each Read
                        // asks for at most 81920, and readMe counts down from 200000 to 0.
                        byte[] chunk = new byte[Math.Min(readSize, 81920)];
                        int readMe = readSize;
                        do
                        {
                            // Never asks for more than the bytes still owed, so the read cannot
                            // run into the next frame on the stream.
                            int readBytes = stream.Read(chunk, 0, Math.Min(chunk.Length, readMe));
                            if (readBytes <= 0)
                            {
                                throw new EndOfStreamException();
                            }
                            data2.Write(chunk, 0, readBytes);
                            readMe -= readBytes;
                        } while (readMe > 0);
                        // GetBuffer can be longer than the written data, so only data2.Length
                        // bytes are decoded.
                        temp = XDocument.Parse(Encoding.UTF8.GetString(data2.GetBuffer(), 0, (int)data2.Length));
                    }
                }
            }
            else
            {
                temp = null;
            }
            return temp;
        }
        /// <summary>
        /// Builds a root element named rootName whose attributes carry the command name, window ID
        /// and opening option, with Sender always "FluentEditor", and puts the contents text in a
        /// Content child; XElement escapes that text.
        /// </summary>
        public string composeCommand(string rootName, string cmdName, string contents, string wndOption, string wndID)
        {
            XDocument doc = new XDocument(
                    new XElement(rootName,
                        new XAttribute("Name", cmdName),
                        new XAttribute("WindowID", wndID),
                        new XAttribute("FileOpeningOption", wndOption),
                        new XAttribute("Sender", "FluentEditor")
                    )
                );

            XElement contentXML = new XElement("Content", contents);
            doc.Root.Add(contentXML);

            return doc.ToString();
        }
        /// <summary>
        /// Flattens the root's attributes and direct child elements into one name-to-value map;
        /// Dictionary.Add throws if an attribute and an element, or two elements, share a name.
        /// </summary>
        public Dictionary<string, string> decomposeCommand(XDocument document)
        {
            Dictionary<string, string> temp = new Dictionary<string, string>();
            // Parse Xml - Get attributes */
            if (document.Root.HasAttributes)
            {
                foreach (XAttribute att in document.Root.Attributes())
                {
                    temp.Add(att.Name.ToString(), att.Value);
                }
                // Get subelements */
                foreach (XElement ele in document.Root.Elements())
                {
                    temp.Add(ele.Name.ToString(), ele.Value);
                }
                return temp;
            }
            // A root with no attributes gives null even when it has child elements.
            return null;
        }
        public string getOWLonFE(FluentEditor2Window target)
        {
            string content = "";
            // Invoke runs the export on the window's UI thread and blocks until it finishes, so
            // content holds the result when it is returned.
            target.Dispatcher.Invoke(new Action(() =>
                {
                    content = target.GetOWLXML(true, null, true);
                }));
            return content;
        }
        /// <summary>
        /// Reads a .owl file and applies it to a specified FluentEditor window, if there isn't one, a new one is created.
        /// </summary>
        /// <param name="fileContents"></param>
        /// <param name="wndID"></param>
        /// <param name="wndOption"></param>
        /// <returns></returns>
        public bool readFileFromProtege(string fileContents, string wndID, string wndOption, FluentEditor2Window wnd, CNLTools tools)
        {
            Paragraph dlast;
            bool needToUpdateTitle = false;
            // The same fixed temp file name is used on every call, so the previous payload is
            // deleted and overwritten.
            string tempPath = Path.GetTempPath() + "ProtegeToFe2.xml";
            FluentEditor2Window target = null;

            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }

            using (StreamWriter sw = new StreamWriter(tempPath, false))
            {
                sw.Write(fileContents);
            }
            // "NewWindow" opens the temp file in a new window tagged with wndID; "Overwrite" or an
            // empty option reuses the existing window with that ID.
            if (wndOption.Equals("NewWindow"))
            {
                target = App.OpenFile(tempPath, wndID);
                // Under the lock, the passed window's connection ID is compared with wndID; a
                // match makes the method return true so the caller updates the title.
                lock (wnd.lockForWndID)
                {
                    if (wnd.FE_Protege_Conn_ID == wndID)
                    {
                        needToUpdateTitle = true;
                    }
                }
            }
            else if (wndOption == "Overwrite" ||
                           wndOption == "")
            {
                target = App.getFEWindowWithID(wndID);
            }
            ReferenceManager.ReferenceTags rTag; //ignore
            HashSet<string> loadedOntologies;
            // The reference manager resolves word forms through the passed window's editor
            // control, not the target window's.
            ReferenceManager rManager = new ReferenceManager(word => wnd.CnlEditorControl.GetForms(word));
            if (wnd.UsingProxy)
            {
                // When the window uses a proxy, the manager is set to use it before LoadOntology
                // runs.
                wnd.setLocalProxy(true, rManager);
            }
            ARS.NameingConventionKind namingConv = FluentEditor2Window.getProtegeNamingConvEnum();
            // Loads explicit rules from the temp file with Protege's naming convention and ignores
            // missing ontology references; dlast and the references read below come from this
            // load.
            rManager.LoadOntology(ReferenceManager.WhatToLoad.ExplicitRulesOnly, tools, tempPath, out loadedOntologies, out rTag, out dlast, null, namingConv, null, true, false, ReferenceManager.OWLMissingOntologyReferencesStrategy.Ignore, true, false, true);
            SortedDictionary<string, string> allReferences = rManager.AllReferences;
            Dictionary<string, string> directImports = rManager.DirectImports;
            string defaultNamespace = rManager.DefaultNamespace;

            if (Application.Current != null)
            {
                //please don't remove this anonymous Action
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    target.ParseOWL(defaultNamespace, dlast, allReferences, directImports, rManager.OWLReferencesProblem, null, true);
                }));
            }

            return needToUpdateTitle;
        }
        #region Methods
        /// <summary>
        /// Returns the bytes of a string. Has 16bits per char.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static byte[] GetBytes(string str)
        {
            // Copies the raw UTF-16 code units, two bytes per char, so "ab" gives four bytes in
            // memory order.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
        /// <summary>
        /// Return the connection state of the TCP connection with Protege.
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public bool GetState(TcpClient client)
        {
            // Scans every active TCP connection on the machine and keeps those whose local and
            // remote endpoints match the client's socket.
            TcpConnectionInformation[] tcpConnections = IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpConnections().Where(x => x.LocalEndPoint.Equals(client.Client.LocalEndPoint) && x.RemoteEndPoint.Equals(client.Client.RemoteEndPoint)).ToArray();

            if (tcpConnections != null && tcpConnections.Length > 0)
            {
                // Only the first match is checked, and only the Established state counts as
                // connected; no match also gives false.
                TcpState stateOfConnection = tcpConnections.First().State;
                if (stateOfConnection == TcpState.Established)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion

    }
}
