/*
 * Holds the connection state for a Lordario service client and polls that client for job results.
 * A caller stores credentials and a database name, then passes in a connected client and its
 * ChannelFactory through SetLordarioConnection. The factory's Faulted and Closed events, and
 * NotifyConnectionException for communication errors, clear the client so that IsConnected turns
 * false. The download methods call a supplied function repeatedly, 100 ms apart, until results
 * appear, the retry limit runs out or the connection drops. Handlers, the kill check and
 * NotifyConnectionException share one lock object.
 */
using Lordario.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;

namespace FluentEditor2015.LordarioInterop
{
	public class LordarioInteropConnectionData
	{
		private Lordario.CNL.CNLTools tools;

        public string dbName;
        public string lordarioEndpoint;

        public string username;
        public string password;
        public event LordarioDisconnectedHandler LordarioDisconnected;
        private Lordario.Client.ILordarioClient _lordario;

        public Lordario.Client.ILordarioClient Lordario
        {
            get { return _lordario; }
            private set { _lordario  = value; }
        }
        /// <summary>
        /// When false, NotifyConnectionException still drops the connection but does not raise
        /// LordarioDisconnected.
        /// </summary>
        public bool fireEvent;        
        private bool killDownload;

        public void CloseLordarioConnection()
        {
            // The channel setter unsubscribes from the old factory and closes it before the client
            // reference is cleared.
            channel = null;
            this.Lordario = null;
        }

        public void SetLordarioConnection(ILordarioClient onto, ChannelFactory<ILordarioClient> chn)
        {
            this.Lordario = onto;
            this.channel = chn;
        }

        public bool IsConnected
        {
            get
            {
                // A non-null client alone counts as connected, so the factory state is only
                // consulted once the client has been cleared.
                if ((this.Lordario != null) ||
                    (this.channel != null && this.channel.State == CommunicationState.Opened)
                   )
                    return true;


                return false;
            }
        }

        private object lockObj = new object();
        /// <summary>
        /// Counts retries, not milliseconds; each retry sleeps 100 ms, so 500 gives roughly 50
        /// seconds plus the time spent in the calls.
        /// </summary>
        private int _TIMEOUT = 500;
		public LordarioInteropConnectionData( Lordario.CNL.CNLTools tools)
		{
			this.tools = tools;
		}

        public void Clear()
        {
            this.username = null;
            this.password = null;
            // Clears the client and detaches the factory's event handlers, so later factory events
            // no longer affect this object.
            this.CloseLordarioConnection();
            this.dbName = null;
        }

        /// <exception cref="TimeoutException">when the function does not return an object within the _TIMEOUT time</exception>
        /// <exception cref="LordarioException">when the connection for the lordario server is lost</exception>
        public object DownloadFromLordarioSync(Guid jobId, LordarioInteropConnectionData connData, Func<Guid, object> lordarioFunc, bool withKill = false)
        {
            // Connection checks use connData rather than this instance.
            if (!connData.IsConnected)
            {
                throw new LordarioException("Lost connection to Lordario");
            }
            object obj = lordarioFunc(jobId);
            int i = 0;
            while (obj == null)
            {
                if (!connData.IsConnected)
                {
                    throw new LordarioException("Lost connection to Lordario");
                }
                obj = lordarioFunc(jobId);
                i++;
                if (i > this._TIMEOUT)
                {
                    throw new TimeoutException("The request to the Lordario Server has timed out.");
                }
                // The kill flag is read and reset under the same lock as the channel handlers; it
                // is reset before throwing so the next download is not stopped too.
                lock (lockObj)
                {
                    if (withKill && killDownload)
                    {
                        killDownload = false;
                        throw new Exception("I was stopped");
                    }
                }
                Thread.Sleep(100);
            }
            return obj;
        }

        /// <exception cref="TimeoutException">when not all the Guids converge to Finished state within 50 secs</exception>
        /// <exception cref="LordarioException">when the connection to lordario is lost</exception>
        public List<object> DownloadFromLordarioSync(List<Guid> allJobs, LordarioInteropConnectionData connData, Func<Guid, object> lordarioFunc)
        {
            int i = 0;
            // Waits until every job is completed before any result is fetched; IsUploaded itself
            // throws on a failed job or a lost connection.
            while (!IsUploaded(allJobs))
            {
                Thread.Sleep(100);
                i++;
                if (i > this._TIMEOUT)
                {
                    throw new TimeoutException("Downloading the subConcepts from Lordario timedout.");
                }
            }

            // Results keep the order of allJobs, one entry per job, including any null the
            // function returns.
            List<object> lst = new List<object>();
            foreach (Guid jobid in allJobs)
            {
                if (!connData.IsConnected)
                    throw new LordarioException("Lost connection to Lordario");
                object cc = lordarioFunc(jobid);
                lst.Add(cc);
            }

            return lst;
        }
        private ChannelFactory<ILordarioClient> channel
        {
            get { return _channel; }
            set
            {
                if (_channel != null)
                {
                    // Handlers are detached before Close, so closing the old factory does not
                    // trigger _channel_Closed and clear a newly set client.
                    _channel.Faulted -= _channel_Faulted;
                    _channel.Closed -= _channel_Closed;

                    try
                    {
                        if (_channel.State == CommunicationState.Opened)
                            _channel.Close();
                    }
                    catch
                    { }
                }
                if (value != null)
                {
                    _channel = value;

                    _channel.Faulted += _channel_Faulted;
                    _channel.Closed += _channel_Closed;
                }
            }
        }

        private void _channel_Closed(object sender, EventArgs e)
        {
            lock (lockObj)
            {
                this.Lordario = null;
            }
        }

        private void _channel_Faulted(object sender, EventArgs e)
        {
            lock (lockObj)
            {
                this.Lordario = null;
            }
        }
        private ChannelFactory<ILordarioClient> _channel;
        internal void NotifyConnectionException(Exception ex)
        {
            lock (lockObj)
            {
                // connection exception
                if (ex is InvalidMessageContractException || ex is CommunicationException)
                {
                    // The factory is closed and the client cleared only while the factory is open;
                    // the event is still raised otherwise.
                    if (this.channel.State == CommunicationState.Opened)
                    {
                        try
                        {
                            this.channel.Close();
                        }
                        catch
                        {
                        }
                        this.Lordario = null;
                    }
                    if (LordarioDisconnected != null && this.fireEvent)
                        LordarioDisconnected(this, new LordarioException("Lost the connection to Lordario.\n Detailed message: " + ex.Message));
                }
            }
        }

        public bool IsUploaded(List<Guid> allJobs)
        {
            // For example, with three jobs of which two are completed without failures, finished
            // ends at 2 and the result is false; an empty list returns true.
            int finished = 0;
            for (int i = 0; i < allJobs.Count; i++)
            {
                if (this.IsConnected)
                {
                    if (this.Lordario.IsProcessCompleted(allJobs[i]))
                    {
                        // A completed job whose status contains any failed entry aborts the whole
                        // check, using the first failure's Result as the message.
                        IEnumerable<JobInfo> errors = this.Lordario.StatusOfProcess(allJobs[i]).Where(ll => ll.Failture);
                        if (errors.Count() > 0)
                            throw new Exception("Some problem occured while saving the file to Lordario: " + errors.First().Result);
                        else
                            finished++;
                    }
                }
                else
                {
                    throw new LordarioException("Lost the connection to Lordario");
                }
            }

            if (finished == allJobs.Count)
            {
                return true;
            }
            // not finished
            return false;
        }
    }
}
