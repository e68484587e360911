// The R plug-in factory (FluentEditor2015.RBox.RPlugins): the one R
// engine the plug-ins share, its console device, its state and the plot window.
using RDotNet;

namespace FluentEditor2015.RBox.RPlugins
{
    public class RPluginFactory
    {
        public static REngine _engine;
        public static readonly EngineBlock EngineBlock = new EngineBlock();
        public static readonly RConsoleDevice device = new RConsoleDevice();
        public static RPlot PlotWnd;
        public static bool PlotWndShown;
    }

    /// <summary>R's console text, as the R plug-ins read, flush and reset it.</summary>
    public class RConsoleDevice
    {
        readonly System.Text.StringBuilder console = new System.Text.StringBuilder();
        string flushed = "";

        /// <summary>The console text written since the last reset.</summary>
        public string GetString()
        {
            lock (console) return flushed + console;
        }

        public void FlushConsole()
        {
            lock (console) { flushed += console.ToString(); console.Clear(); }
        }

        public void ResetConsole()
        {
            lock (console) { flushed = ""; console.Clear(); }
        }
    }
}
