// The R plug-in factory (FluentEditor2015.RBox.RPlugins): the one R
// engine the plug-ins share, its console device, its state and the plot window.
using RDotNet;

namespace FluentEditor2015.RBox.RPlugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Ionic.Zip;

    public class RPluginFactory
    {
        public static REngine _engine;
        public static readonly EngineBlock EngineBlock = new EngineBlock();
        public static readonly RConsoleDevice device = new RConsoleDevice();
        static RPlot plotWnd;
        public static bool PlotWndShown;

        /// <summary>The plug-ins' plot window (a new one once the last is closed).</summary>
        public static RPlot PlotWnd
        {
            get
            {
                if (plotWnd == null)
                {
                    plotWnd = new RPlot();
                    plotWnd.Closed += (s, e) => { plotWnd = null; PlotWndShown = false; };
                }
                return plotWnd;
            }
        }

        /// <summary>The folder of the R plug-in packages: RPlugins beside the program.</summary>
        public static string PluginFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RPlugins");

        /// <summary>
        /// Takes the R engine the plug-ins share and reads the plug-in packages of PluginFolder, by
        /// name: each a zip of its descriptor (the first .xml entry, whose root carries Name,
        /// Description, Author, RSources and Date) and its R sources. A package that can't be read
        /// is left out.
        /// </summary>
        public Dictionary<string, RPlugin> LoadPlugins(FluentEditor2Window wnd)
        {
            _engine = REngine.GetInstance();
            var plugins = new Dictionary<string, RPlugin>();
            if (!Directory.Exists(PluginFolder))
                return plugins;
            foreach (var file in Directory.GetFiles(PluginFolder, "*.zip").OrderBy(f => f))
            {
                try
                {
                    using (var zip = ZipFile.Read(file))
                    {
                        var descriptor = zip.Entries.FirstOrDefault(e => e.FileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                        if (descriptor == null)
                            continue;
                        var xml = new XmlDocument();
                        using (var stream = descriptor.OpenReader())
                            xml.Load(stream);
                        var plugin = new RPlugin(wnd, xml, file);
                        plugins[plugin.Name] = plugin;
                    }
                }
                catch (Exception)
                {
                }
            }
            return plugins;
        }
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
