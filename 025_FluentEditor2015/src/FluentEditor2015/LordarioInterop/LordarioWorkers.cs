// The jobs a Lordario wait box runs on its own thread: connecting
// to the server, reading a module with its changes since the last sync, and exporting sentences.
// Each reports to its wait box when it ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lordario.Client;
using Lordario.Client.WCF;
using Lordario.CNL;

namespace FluentEditor2015.LordarioInterop
{
    public abstract class LordarioWorkingThread : IWorkerThread
    {
        readonly WaitBoxLordario box;
        Thread thread;
        volatile bool started;

        protected LordarioWorkingThread(WaitBoxLordario box)
        {
            this.box = box;
        }

        public bool isThreadStarted { get { return started; } }
        public bool WorkSucceded { get; private set; }
        public object[] Result { get; protected set; }
        public Exception ErrorException { get; private set; }

        /// <summary>The job itself; what it returns is the message the wait box shows (none: null).</summary>
        protected abstract string Work(object[] data);

        public void Start(object[] data)
        {
            started = true;
            thread = new Thread(() =>
            {
                string message = null;
                try
                {
                    message = Work(data);
                    WorkSucceded = true;
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                }
                catch (Exception ex)
                {
                    ErrorException = ex;
                    message = ex.Message;
                }
                finally
                {
                    started = false;
                }
                if (box != null) box.OnThreadFinished(message);
            }) { IsBackground = true };
            thread.Start();
        }

        public void Abort()
        {
            if (thread != null && thread.IsAlive) thread.Abort();
        }
    }

    /// <summary>Connects the connection data (endpoint, user, password set) to the server: data[0] the connection data.</summary>
    public class LordarioConnectionWorkingThread : LordarioWorkingThread
    {
        public LordarioConnectionWorkingThread(WaitBoxLordario box) : base(box) { }

        protected override string Work(object[] data)
        {
            var conn = (LordarioInteropConnectionData)data[0];
            var helper = new WCFHelper();
            var client = helper.CreateWCFService(conn.lordarioEndpoint, conn.username, conn.password);
            var databases = client.GetDatabases();
            if (!databases.Contains(conn.dbName))
                throw new LordarioException("The database " + conn.dbName + " does not exist on the server.");
            conn.SetLordarioConnection(client, helper.LordarioChannelFactory);
            Result = new object[] { conn };
            return null;
        }
    }

    /// <summary>Reads a module: data = the name to add to the signature (or null), the module manager, refresh or not.
    /// Result = the module's sentences, the changes since the last sync, the remote annotations and references, the knowledge version.</summary>
    public class LordarioGetModule : LordarioWorkingThread
    {
        public LordarioGetModule(WaitBoxLordario box) : base(box) { }

        protected override string Work(object[] data)
        {
            var name = (string)data[0];
            var mm = (LordarioModuleManager)data[1];
            List<string> module;
            var changes = name == null ? mm.getModuleChanges(out module) : mm.getModuleChangesOnAdd(name, out module);
            var remoteAnnot = mm.getRemoteAnnot(module);
            foreach (var c in mm.getAnnotChangesFromLastSync(remoteAnnot)) changes[c.Key] = c.Value;
            var refMan = mm.getReferences(module, remoteAnnot);
            foreach (var c in mm.getReferencesChangesFromLastSync(refMan)) changes[c.Key] = c.Value;
            Result = new object[] { module, changes, remoteAnnot, refMan, mm.connData.Lordario.GetKnowledgeVersion(mm.connData.dbName) };
            return null;
        }
    }

    /// <summary>Exports sentences: data = client, database, sentences to add, to remove, connection flag, path.
    /// Result = the number of sentences sent, the job, the knowledge version after it.</summary>
    public class LordarioExportWokingThread : LordarioWorkingThread
    {
        public LordarioExportWokingThread(WaitBoxLordario box) : base(box) { }

        protected override string Work(object[] data)
        {
            var client = (ILordarioClient)data[0];
            var db = (string)data[1];
            var toAdd = (string[])data[2];
            var toRemove = (string[])data[3];
            var job = client.SaveChangesEN(db, toAdd, toRemove, false);
            for (int i = 0; !client.IsProcessCompleted(job); i++)
            {
                if (i > 6000) throw new TimeoutException("The request to the Lordario Server has timed out.");
                Thread.Sleep(100);
            }
            var failed = client.StatusOfProcess(job).Where(s => s.Failture).ToList();
            if (failed.Count > 0)
                throw new LordarioException("Some problem occured while saving the file to Lordario: " + failed.First().Result);
            Result = new object[] { toAdd.Length, job, client.GetKnowledgeVersionAfterJob(job) };
            return null;
        }
    }
}
