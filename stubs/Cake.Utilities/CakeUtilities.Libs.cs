// Stand-in for the maker's utilities library (assembly Cake.Utilities), what the licence manager
// (014) calls: the window helpers (the title its messages are shown under) and the V15 log's plain
// entries. Written from the callers.
using System;
using System.Diagnostics;
using System.IO;
using Cake.Engine;

namespace Cake.Utilities
{
    public partial class LogV15
    {
        public void WriteEntry(string entry)
        {
            GenericLog.GetInstance().WriteEntry(entry);
        }
    }

    public static class WindowExtension
    {
        /// <summary>The running program's name (its file name without extension).</summary>
        public static string GetCurrentExeTitle()
        {
            return Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule?.FileName ?? AppDomain.CurrentDomain.FriendlyName);
        }
    }
}
