/*
 * A WPF window that shows R graphics drawn into an embedded picture box and lets the user redraw,
 * zoom, copy, save and close it. When the window loads, the shared R engine installs its graphics
 * device into RPictureBox and the returned description is kept. Plot runs the plugin's plot
 * preparation on a background task, then switches back to the UI thread through the Dispatcher,
 * where FinishPlot marks the picture ready, repaints it and reports a finished state. The plotting
 * flag stops a second plot from starting while one is in progress.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;
using RDotNet.Graphics;

using RApplication = RDotNet.REngine;

namespace FluentEditor2015.RBox.RPlugins
{
    /// <summary>
    /// Interaction logic for RPlot.xaml
    /// </summary>
    public partial class RPlot : Window
    {
        public DeviceDescription Description { get; set; }

        public System.Timers.Timer timer;

        public RPlugin pluginRef;
        public FluentEditor2Window Wnd { get; set; }

        private bool Resizing;

        public RPlot()
        {
            timer = new System.Timers.Timer(1000);

            InitializeComponent();

            // Description stays null until the window has raised Loaded.
            this.Loaded += delegate
            {
                DeviceDescription description;
                ((RApplication)RPluginFactory._engine).Install(out description, RPictureBox);
                Description = description;
            };

            // Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy. Ctrl+X closes
            // the window rather than cutting.
            this.KeyDown += delegate(object o, System.Windows.Input.KeyEventArgs e)
            {
                if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    CopyToClipboard();
                }
                else if (e.Key == Key.X && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    Close();
                }
                else if (e.Key == Key.F5)
                {
                    Plot();
                }
                else if (e.Key == Key.Add && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    RPictureBox.ZoomStep(1.2);
                }
                else if (e.Key == Key.Subtract && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    RPictureBox.ZoomStep(0.8);                    
                }
            };
        }

        private void CopyToClipboard()
        {
            RPictureBox.CopyToClipboard();
        }

        private bool plotting       = false;
        private bool replotting     = false;

        public void Plot()
        {
            // A second F5 or Refresh while a plot is running is dropped, not queued.
            if (plotting || replotting)
                return;

            plotting = true;

            Task t = new Task(delegate
            {
                // The picture stays marked not ready until FinishPlot sets it again on the UI
                // thread.
                RPictureBox.plotReady = false;

                try
                {
                    // A false result means there is nothing to show, so only the flag is cleared
                    // and the status is left unchanged.
                    if(pluginRef.PreparePlot())
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            // FinishPlot itself ends by clearing plotting, so the extra assignment
                            // leaves the same state.
                            FinishPlot();
                            plotting = false;
                        }));
                    else
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            plotting = false;
                        }));
                }
                catch
                {
                    // The flag is cleared before rethrowing so that a failed preparation does not
                    // block every later plot. The rethrown exception stays on the task, which
                    // nothing awaits.
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        plotting = false;
                    }));
                    throw;
                }
            });  
            t.Start();
        }

        private void FinishPlot()
        {
            if (replotting)
                return;

            // Runs on the UI thread, so these flag writes do not race with the check in Plot.
            plotting = true;

            RPictureBox.plotReady = true;
                       
            RPictureBox.Invalidate();

            RPluginFactory.EngineBlock.SetState(EngineBlock.States.IsFinished);
            Wnd.SetRLordarioStatus(RLordarioStatus.OK, "There are graphical results", 0);

            plotting = false;
        }

        private void FormPictureBox_ChildChanged(object sender, System.Windows.Forms.Integration.ChildChangedEventArgs e)
        {

        }

        private void SaveAs(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "Images|*.png;*.bmp;*.jpg";

            ImageFormat format = ImageFormat.Png;

            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The match is case-sensitive. For example, "chart.JPG" or "chart.jpeg" falls
                // through and is saved as PNG under that name, as is any other extension.
                switch (Path.GetExtension(saveFileDialog1.FileName))
                {
                    case ".jpg":
                        format = ImageFormat.Jpeg;
                        break;
                    case ".bmp":
                        format = ImageFormat.Bmp;
                        break;
                }
                RPictureBox.GetBuffer().Save(saveFileDialog1.FileName, format);
            }
        }

        private void Refresh(object sender, RoutedEventArgs e)
        {
            Plot();
        }

        private void CloseWnd(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnAutoSend_Click(object sender, EventArgs e)
        {

        }

        private void CopyToClipboard(object sender, System.Windows.RoutedEventArgs e)
        {
            CopyToClipboard();
        }

        private void ShowHelp(object sender, RoutedEventArgs e)
        {
            HelpWindow.ShowHelp(HelpWindow.HelpTopic.RGraph);
        }
    }
}
