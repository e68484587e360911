// The editor's side of the Protégé bridge: the TCP server the
// Protégé plug-in connects to (ProtegeServer_Manager, started on the port the options name, on
// 127.0.0.1), each connection's window, and the Protégé options (ProtegeOptionManager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lordario.ARS;

namespace FluentEditor2015
{
    public class ProtegeServer_Manager
    {
        public static readonly object lockConn = new object();
        readonly Dictionary<TcpClient, string> dicProtegeConn = new Dictionary<TcpClient, string>();
        TcpListenerEx listener;

        /// <summary>Each Protégé connection and the ID of the editor window it works with ("" for none yet).</summary>
        public Dictionary<TcpClient, string> getDicProtegeConn()
        {
            return dicProtegeConn;
        }

        public void removeConn(TcpClient client, string wndID)
        {
            lock (lockConn)
            {
                if (dicProtegeConn.ContainsKey(client))
                {
                    dicProtegeConn.Remove(client);
                    ClientDisposer.disposeClient(client);
                }
            }
        }

        public bool IsRunning { get { return listener != null && listener.Active; } }

        /// <summary>Listens on 127.0.0.1:port; each connection's requests are answered by Class_Protege_FE.</summary>
        public void Start(int port)
        {
            if (IsRunning) return;
            listener = new TcpListenerEx(IPAddress.Loopback, port);
            listener.Start();
            var l = listener;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = l.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    catch (ObjectDisposedException) { return; }
                    lock (lockConn) dicProtegeConn[client] = "";
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient client)
        {
            var handler = new Class_Protege_FE(client);
            try
            {
                var stream = client.GetStream();
                while (client.Connected)
                {
                    var doc = handler.receiveData(stream);
                    if (doc == null) break;
                    handler.process(handler.decomposeCommand(doc));
                }
            }
            catch (IOException) { }
            catch (InvalidOperationException) { }
        }

        public void Stop()
        {
            if (listener != null) listener.Stop();
            listener = null;
            lock (lockConn)
            {
                foreach (var c in dicProtegeConn.Keys.ToList()) ClientDisposer.disposeClient(c);
                dicProtegeConn.Clear();
            }
        }
    }

    /// <summary>The Protégé options: plug-in on/off, naming convention, the Protégé folder and port.</summary>
    public static class ProtegeOptionManager
    {
        public static readonly List<string> EnableProtegePlugin = new List<string> { "Yes", "No" };
        public static readonly List<string> NamingOptions = new List<string> { "Smart", "CamelCase" };

        public static NameingConventionKind NamingConvention(string option)
        {
            return option == "Smart" ? NameingConventionKind.SmartImport : NameingConventionKind.FreeEnglish;
        }

        /// <summary>A Protégé folder holds run.bat (or Protege.exe) and plugins/.</summary>
        public static bool IsPathValid(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(Path.Combine(path, "plugins"))
                && (File.Exists(Path.Combine(path, "run.bat")) || File.Exists(Path.Combine(path, "Protege.exe")));
        }

        /// <summary>True when nothing listens on 127.0.0.1:port (the editor's own server aside); else tells the user.</summary>
        public static bool IsPortUnused(int port, FluentEditor2Window wnd, string title, string message)
        {
            if (FluentEditor2Window.ProtegeServerMgr.IsRunning && port == FluentEditor2Window.ProtegePortNum) return true;
            try
            {
                var l = new TcpListener(IPAddress.Loopback, port);
                l.Start();
                l.Stop();
                return true;
            }
            catch (SocketException)
            {
                System.Windows.MessageBox.Show(wnd, "The port " + port + " is already in use. " + message, title);
                return false;
            }
        }

        /// <summary>Keeps the port in the user's registry, where the plug-in looks for the editor.</summary>
        public static void WritePortToRegistry(int port)
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\FluentEditor"))
                key.SetValue("ProtegePort", port);
        }

        /// <summary>The folder the editor runs from.</summary>
        public static string getFEInstalledPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
