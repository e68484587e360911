/*
 * Loads an R plugin package and runs it in the shared R engine. The constructor reads metadata
 * from the first element of the XML descriptor. Run loads the package's R sources from its zip
 * file once, then calls the plugin's R functions run, edit and plot in that order. Results and
 * captured console lines go to the R box and the editor through the window dispatcher.
 * RPluginFactory.EngineBlock tracks state across Run, PreparePlot and ReplayPlot. PreparePlot can
 * only work after Run has found a plot function and stored it with its environment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Ionic.Zip;
using Fluent;
using RDotNet;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using Lordario.CNL;
using Lordario.CNL.DL;
using Drasatro.CNLEditor.UI;

namespace FluentEditor2015.RBox.RPlugins
{
    /// <summary>
    /// Env, IsLoaded and the plot fields keep their values between Run calls, so sources are loaded
    /// once and a plot can be drawn again later.
    /// </summary>
    public class RPlugin : MessageDispatcher
    {
        /// <summary>
        /// Path of the plugin zip file that Run reads its R sources from.
        /// </summary>
        public string Filename;
        public REnvironment Env { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Names of zip entries, split on commas with no trimming, so a space after a comma becomes
        /// part of the next name.
        /// </summary>
        public List<string> RSources { get; set; }
        public BitmapImage Icon { get; set; }

        /// <summary>
        /// Camel-case form of Name that forms the middle part of the plugin's R function names.
        /// </summary>
        private string FunctionName { get; set; }
        /// <summary>
        /// Text handed to the R functions as the symbol content.
        /// </summary>
        private string CnlContent { get; set; }

        public bool IsLoaded { get; set; }
        public FluentEditor2Window FEWindow { get; set; }

        /// <summary>
        /// Run sets both fields when a plot function exists. PreparePlot needs both, while
        /// ReplayPlot only needs currPlotEnv.
        /// </summary>
        private REnvironment currPlotEnv;
        private Function currPlotFunction;

        public RPlugin(FluentEditor2Window wnd, XmlDocument xmlDoc, string filename)
        {
            Name = xmlDoc.FirstChild.Attributes["Name"].Value;
            Description = xmlDoc.FirstChild.Attributes["Description"].Value;
            Author = xmlDoc.FirstChild.Attributes["Author"].Value;
            RSources = xmlDoc.FirstChild.Attributes["RSources"].Value.Split(',').ToList();
            Date = DateTime.Parse(xmlDoc.FirstChild.Attributes["Date"].Value);
            
            FEWindow = wnd;
            Filename = filename;
            IsLoaded = false;

            // Split() splits on whitespace. For example "Graph Viewer Tool" gives "graph" here,
            // then "Viewer" and "Tool" with their first letters upper-cased, so the result is
            // "graphViewerTool".
            var a = Name.Split()[0];
            a = a.ToLower()[0] + a.Substring(1);
            var b = Name.Split().ToList().GetRange(1, Name.Split().Count() - 1);
            FunctionName = a + String.Join("", b.ConvertAll(s => s.ToUpper()[0] + s.Substring(1)));
        }

        /// <summary>
        /// Draws the stored plot function's output and records it so ReplayPlot can redraw it.
        /// Returns false if the R plot call throws.
        /// </summary>
        public bool PreparePlot()
        {
            if (currPlotEnv == null || currPlotFunction == null)
            {
                throw new Exception("Before plotting you need to set the REnvironment and Function variables.");
            }

            // Marks the engine busy so that ReplayPlot refuses to run while drawing is in
            // progress.
            RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsRunning);
            FEWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                FEWindow.SetRLordarioStatus(RLordarioStatus.Processing, "Replotting the graph");
            }));

            // A fixed script builds a 6x6 adjacency matrix labelled a to f, wraps it as a directed
            // graphAM object and plots it before the plugin's own plot.
            var LoadGraph =
@"
                    test.matrix<-matrix(rep(c(0,1,0,0), 9), ncol=6, nrow=6)
                    rownames(test.matrix)<-c('a', 'b', 'c', 'd', 'e', 'f')
                    colnames(test.matrix)<-c('a', 'b', 'c', 'd', 'e', 'f')

                    am.graph<-new('graphAM', adjMat=test.matrix, edgemode='directed')

                    plot(am.graph, attrs = list(node = list(fillcolor = 'lightblue'),
                              edge = list(arrowsize=0.5)))
                ";
            RPluginFactory._engine.Evaluate(LoadGraph);
            // recordPlot only captures a plot when the device display list is enabled, so this
            // must run before the plugin draws.
            RPluginFactory._engine.Evaluate("dev.control(displaylist = \"enable\")");
            try
            {
                currPlotFunction.Invoke(Env);
            }
            catch (Exception ex)
            {
                // On failure the state goes back to IsFinished, and the error appears only in the
                // status bar.
                RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                FEWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    FEWindow.SetRLordarioStatus(RLordarioStatus.OK, "There was a problem while plotting: " + ex.Message);
                }));
                return false;
            }
            // The recorded plot is stored as u in Env, which is where ReplayPlot reads it from
            // through currPlotEnv.
            Env.SetSymbol("u", RPluginFactory._engine.Evaluate("recordPlot()"));
            currPlotEnv = Env;
            return true;
        }

        internal bool ReplayPlot()
        {
            // Refuses to replay while the engine is busy, so two R evaluations never overlap.
            if ((RPluginFactory.EngineBlock.GetState().Equals(EngineBlock.States.IsRunning)))
            {
                return false;
            }

            if (currPlotEnv != null)
            {
                RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsRunning);

                try
                {
                    // Looks up R's own replayPlot function and applies it to the recorded plot u.
                    var replayFunction = RPluginFactory._engine.GetSymbol("replayPlot").AsFunction();

                    replayFunction.Invoke(currPlotEnv.GetSymbol("u"));
                }
                finally
                {
                    // Resets the state even if replay throws. The exception still reaches the
                    // caller after this.
                    RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// On .NET Framework this attribute lets the AccessViolationException handler below
        /// actually catch errors raised inside native R code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public void Run(string Content = null)
        {
            var engine = RPluginFactory._engine;

            if (!engine.IsRunning)
            {
                try
                {
                    engine.Initialize();
                    if (!engine.IsRunning)
                    {
                        // Sends an engine that did not start into the same error path as an
                        // exception thrown by Initialize.
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    FEWindow.Dispatcher.Invoke(() =>
                    {
                        FEWindow.SetRLordarioStatus(RLordarioStatus.Error, "The R engine couldn't be initialized. Try restaring Fluent Editor.");
                        MessageBox.Show("The R engine couldn't be initialized. Try restaring Fluent Editor.", "RLordario error");
                    });
                    // IsBuggy makes later checks in Run treat the engine as failed.
                    RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsBuggy);
                    return;
                }
            }

            if (Env == null)
            {
                // A child of the global environment, created once and reused. The symbols content
                // and u are set in it.
                Env = engine.CreateEnvironment(engine.GlobalEnvironment);
            }
            
            if (!IsLoaded)
            {
                var zip = ZipFile.Read(Filename);

                // This loop loads all the R sources of the plugin into the engine
                foreach (var source in RSources)
                {
                    // First throws if no zip entry matches the source name. This happens outside
                    // Run's try blocks, so the exception reaches the caller.
                    var zipEntry = zip.SelectEntries(source).First();
                    using (Stream file = new MemoryStream())
                    {
                        zipEntry.Extract(file);
                        // Extract leaves the stream at its end, so it is rewound before it is
                        // read.
                        file.Seek(0, SeekOrigin.Begin);
                        var sd = new StreamReader(file, Encoding.UTF8);
                        var fileContent = sd.ReadToEnd();
                        // Empty source files are skipped and not evaluated.
                        if (!string.IsNullOrEmpty(fileContent))
                        {
                            try
                            {
                                FEWindow.Dispatcher.Invoke(() => FEWindow.SetRLordarioStatus(RLordarioStatus.Processing, "Loading the plugin..."));
                                engine.Evaluate(fileContent);
                            }
                            //Thrown if we have memory corrupted exceptions caused by R.NET
                            catch (AccessViolationException)
                            {
                                // Returning here leaves IsLoaded false, so the next Run loads
                                // every source again, including the ones already evaluated.
                                engine.ForceGarbageCollection();
                                RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                                return;
                            }
                            catch (Exception ex)
                            {
                                FEWindow.Dispatcher.Invoke(() => { FEWindow.SetRLordarioStatus(RLordarioStatus.Error, ex.Message); MessageBox.Show("Error: There has been errors loading the R plugin:\n" + ex.Message, "RLordario error"); });
                                RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                                return;
                            }
                        }
                    }
                }
                IsLoaded = true;
            }

            //This is the function invocation for the run/edit functions
            Func<string, SymbolicExpression> gfunct = name =>
            {
                // gfunct looks up lordario.plugin.FunctionName.name, for example
                // lordario.plugin.graphViewerTool.run. It sets content in Env and calls the
                // function with Env.
                SymbolicExpression result = null;
                try
                {
                    Function func;
                    try
                    {
                        func = engine.GetSymbol("lordario.plugin." + FunctionName + "." + name).AsFunction();
                    }
                    catch
                    {
                        // Any lookup failure, including a symbol that is not a function, counts as
                        // a missing step.
                        throw new RLordarioNoMethodFoundException();
                    }
                    CharacterVector charVec = engine.CreateCharacterVector(new[] { CnlContent });
                    Env.SetSymbol("content", charVec);
                    result = func.Invoke(Env);
                }
                catch (RLordarioNoMethodFoundException)
                {
                    // A missing edit returns the value of print(''), which is not null, so the
                    // editor still gets the captured console lines. A missing run returns null,
                    // which is reported as no results.
                    if (name == "edit")
                        return engine.Evaluate("print('')");
                }
                catch (Exception ex)
                {
                    FEWindow.Dispatcher.Invoke(() =>
                    {
                        FEWindow.SetRLordarioStatus(RLordarioStatus.Error, ex.Message);
                        MessageBox.Show("Error: The R plugin has raised an exception: " + ex.Message);

                    });
                    // IsBuggy makes Run stop after this step. The non-null placeholder is never
                    // displayed because of that early return.
                    RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsBuggy);
                    return engine.Evaluate("print('')");
                }
                return result;
            };

            //To show the return of a function
            StringBuilder message = new StringBuilder();
            // Adds a result line to message and copies R's captured console output to the chosen
            // control. The message text is later shown in the status bar.
            var changeresult = new Action<string, string>((control, result) =>
            {
                if (result == null)
                {
                    message.AppendLine("There are no returned results");
                    return;
                }
                message.AppendLine("There are returned results (Displayed in the R Box)");
                FEWindow.Dispatcher.Invoke(() =>
                {
                    // Get console output for suffix
                    string pattern = @"^\[\d+\]\s*(.*)";
                    // Keeps printed lines such as [1] "a\tb" that do not contain a drive path like
                    // C:/x. It removes the [n] prefix and the quotes, and turns literal \n and \t
                    // into real characters, so that line becomes a, a tab, then b.
                    IEnumerable<string> suffix = RPluginFactory.device.GetString()
                        .Split('\n')
                        .Where(line => Regex.IsMatch(line, pattern) && (! Regex.IsMatch(line, @"[A-Z]:/.*")))
                        .Select(line =>
                                Regex.Matches(line, pattern)[0].Groups[1].Value
                                    .Replace("\"", "").Replace(@"\n", "\n").Replace(@"\t", "\t"));

                    switch (control)
                    {
                        case "rbox":
                            FEWindow.rBox.RTextBox.Text += String.Join("\n", suffix.ToArray()) + "\n";
                            FEWindow.rBox.RTextBox.Text += result + "\n";
                            break;
                        case "editor":
                            // For the editor only the console lines are appended, not the result
                            // string.
                            FEWindow.CnlEditorControl.Text +=  "\n" + String.Join("\n", suffix.ToArray());
                            break;
                    }

                    // Clears the captured console so the next call does not show the same lines
                    // again.
                    RPluginFactory.device.FlushConsole();
                    RPluginFactory.device.ResetConsole();
                });
            });

            //Evaluates the three functions Run, Editor, and Plot of a R Plugin

            if (Content == null)
            {
                // Without explicit content, the text is taken from the CNL editor.
                SetCNLContent();
            }
            else
            {
                CnlContent = Content;
            }

            try
            {
                FEWindow.Dispatcher.Invoke(() => FEWindow.rBox.RTextBox.Text += "Plugin " + Name + " started.. \n");
                var result = gfunct("run");
                // gfunct sets IsBuggy when the R function throws. Returning here skips edit and
                // plot.
                if (RPluginFactory.EngineBlock.GetState() == EngineBlock.States.IsBuggy)
                {
                    return; 
                }
                if (result != null)
                {
                    // Only the first element of the result, converted to a character vector, is
                    // shown.
                    changeresult("rbox", result.AsCharacter().ToArray()[0].ToString(CultureInfo.InvariantCulture));
                }

                result = gfunct("edit");
                if (RPluginFactory.EngineBlock.GetState() == EngineBlock.States.IsBuggy)
                {
                    return;
                }
                if (result != null)
                {
                    changeresult("editor", result.AsCharacter().ToArray()[0].ToString(CultureInfo.InvariantCulture));
                }

                {
                    try
                    {
                        Function func;
                        try
                        {
                            // Looks up the optional plot function with the same naming rule as run
                            // and edit.
                            func = engine.GetSymbol("lordario.plugin." + FunctionName + ".plot").AsFunction();
                        }
                        catch
                        {
                            throw new RLordarioNoMethodFoundException();
                        }
                        // These are stored before the window opens so that plotting through
                        // PreparePlot has its function and environment.
                        currPlotEnv = Env;
                        currPlotFunction = func;
                        // Invoke waits for the UI thread, so any plot errors are added to message
                        // before Run continues.
                        FEWindow.Dispatcher.Invoke(() =>
                        {
                            // Only show window when the plot function exists
                            try
                            {
                                // The shared plot window is pointed at this window and this plugin
                                // before it is shown or brought to the front.
                                RPluginFactory.PlotWnd.Wnd = FEWindow;
                                RPluginFactory.PlotWnd.pluginRef = this;
                                if (!RPluginFactory.PlotWnd.IsVisible)
                                {
                                    RPluginFactory.PlotWnd.Show();
                                }
                                else
                                {
                                    RPluginFactory.PlotWnd.Activate();
                                }
                                RPluginFactory.PlotWnd.Plot();
                                RPluginFactory.PlotWndShown = true;
                            }
                            // Catch any type of exceptions in plotting
                            catch (Exception e)
                            {
                                // Plot errors set IsBuggy, show a dialog and put the collected
                                // message in the status bar.
                                RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsBuggy);
                                message.AppendLine("There are plotting errors in the plugin: " + e.Message);
                                MessageBox.Show("Error: There are plotting errors in the plugin: " + e.Message,"RLordario Error");
                                FEWindow.SetRLordarioStatus(RLordarioStatus.Error, message.ToString());
                            }
                        });
                    }
                    catch (RLordarioNoMethodFoundException)
                    {
                        // With no plot function, the collected messages are shown as OK and the
                        // state is set to IsFinished, unless a step has already marked it buggy.
                        message.AppendLine("There are no graphical results");
                        FEWindow.Dispatcher.BeginInvoke(new Action(() => FEWindow.SetRLordarioStatus(RLordarioStatus.OK, message.ToString())));
                        if (RPluginFactory.EngineBlock.GetState() != EngineBlock.States.IsBuggy)
                        {
                            RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A thread abort is treated as cancellation. The R engine handle is disposed, and
                // the runtime rethrows ThreadAbortException when this catch block ends.
                if (ex is ThreadAbortException)
                {
                    ((SafeHandle) engine).Dispose();
                    engine = null;
                    Env = null;
                    currPlotEnv = null;
                    // Clearing IsLoaded makes the next Run load the sources again.
                    IsLoaded = false;
                    DispatchMessage(FEWindow, "Cancellation was successful.", "");
                }
                else
                {
                    // Any other failure resets the state and reports the message through
                    // DispatchMessage.
                    RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
                    DispatchMessage(FEWindow, "The plugin could not be run: " + ex.Message, "");
                }
            }
        }

        /// <summary>
        /// Parses the editor text sentence by sentence into one paragraph AST and writes it back as
        /// text into CnlContent. Sentences whose parse returns null are left out.
        /// </summary>
        void SetCNLContent()
        {
            var cnlTools = new CNLTools("en", null);
            var lines = cnlTools.splitSentences(FEWindow.CnlEditorControl.Text);
            var ast = new Paragraph(null) //First, initialize Ast
            {
                Statements = new List<Statement>()
            };
            foreach (var line in lines)
            {
                var innerAst = cnlTools.GetEN2DLAst(line.line, false, false);
                if (innerAst != null)
                {
                    ast.Statements.AddRange(innerAst.Statements);
                }
            }
            CnlContent = cnlTools.GetENDLFromAst(ast, false, null);
        }

        internal void LoadIcon(Stream stream)
        {
            BitmapImage btm = new BitmapImage();
            btm.BeginInit();
            btm.StreamSource = stream;
            // OnLoad reads the whole stream during EndInit, so the caller may close the stream
            // afterwards.
            btm.CacheOption = BitmapCacheOption.OnLoad;
            btm.EndInit();
            // A frozen bitmap cannot be changed and can be used from threads other than the one
            // that created it.
            btm.Freeze();

            Icon = btm;    
        }
    }
}
