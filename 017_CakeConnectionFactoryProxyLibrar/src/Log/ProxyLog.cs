using System;
using System.IO;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;

namespace Cake.ConnectionFactory.Proxy.Library.Log
{
    /// <summary>
    /// Trace log of the proxy service: written to CakeProxy.log beside the program when the
    /// deployment settings enable traces.
    /// </summary>
    public static class ProxyLog
    {
        private static readonly object LOCK = new object();

        public static void WriteException(Exception exception)
        {
            if (!ProxySettings.Instance.DeploymentSettings.EnableTraces)
                return;
            lock (LOCK)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CakeProxy.log"),
                    string.Format("{0:u} {1}{2}", DateTime.Now, exception, Environment.NewLine));
            }
        }
    }
}
