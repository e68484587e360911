/*
 * Bridge through which Lordario works with the Fluent Editor window. It converts between English
 * names and DL identifiers using the window's CNLTools, splits knowledge text into sentences, and
 * posts messages and knowledge changes to the window through its Dispatcher. tools is static and
 * is taken from the window on construction, so all instances share it, and each use of it is
 * locked to keep it to one thread at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Lordario.CNL;
using Lordario.CNL.EN;
using FluentEditor2015;
using Xceed.Wpf.AvalonDock.Layout;

namespace LordarioExecutor
{
    //LordarioAP for Fluent Editor
    public class LordarioAP
    {
        private static CNLTools tools;
        private FluentEditor2015.FluentEditor2Window feWindow;
        public LordarioAP(FluentEditor2015.FluentEditor2Window feWindow)
        {
            this.feWindow = feWindow;

            //should be 'static', therefore get existing instance of tools:
            tools = feWindow.tools;
        }
        public string DLFromUri(string uri, string kind)
        {
            return feWindow.reasonerControl.DLFromUri(uri, kind);
        }
        public string InstanceDL(string en)
        {
            // Example: "USA" is returned unchanged because its first two characters are uppercase,
            // while "Dog" and "x" become "_Dog" and "_x".
            if (en.Length >= 2 && Char.IsUpper(en[0]) && Char.IsUpper(en[1]))
            {
                return en;
            }
            else
            {
                return "_" + en;
            }
        }
        public string ID(string en)
        {
            // Drops the first character, so "_dog" becomes "dog"; an empty string throws
            // ArgumentOutOfRangeException.
            return en.Substring(1);
        }

        public string EN(string en)
        {
            lock (tools) //only one thread at a time to use the 'tools'
                { return tools.GetDL(en, true, false); }
        }
        public void SetProgress(double completed)
        {
        }
        public void WriteMessage(int priority, string message)
        { 
            // BeginInvoke returns without waiting, so calls from worker threads are safe to make,
            // and messages are appended in posting order.
            feWindow.Dispatcher.BeginInvoke(new Action(() => { LayoutContent pane = feWindow.paneActiveRules; pane.IsSelected = true; feWindow.activeRuleslControl.ARTextBox.Text += message; feWindow.activeRuleslControl.ARTextBox.Text += "\n"; }));
        }

        //split sentences of English text:
        public HashSet<string> SplitText(string stxt)
        { try{
            // Each parsed sentence is regenerated as normalized English, so repeated sentences
            // collapse in the set. Blank input gives an empty set, and any exception gives null.
            HashSet<string> dos = new HashSet<string>();
            if (stxt.Trim() != "")
            {
              lock (tools)
              { foreach (sentence ss in (tools.GetENAst(stxt, true) as paragraph).sentences)
                    dos.Add(tools.GetENFromAstSentence(ss, true, false));
              }
            }
           return dos;
        }
        catch
        {
            return null;
        }
        }

        /// <summary>
        /// Copies SplitText's result into a new set; if SplitText returns null, the foreach throws
        /// NullReferenceException.
        /// </summary>
        public HashSet<string> KnowledgeSplit(string knowledge) 
        {
            List<string> lst = new List<string>();
            foreach (string st in this.SplitText(knowledge))
                lst.Add(st);
            HashSet<string> res = new HashSet<string>();
            foreach (string st in lst)
                res.Add(st);
            return res; 
        }

        public void KnowledgeInsert(HashSet<string> kb)
        {
            // The sentences are joined into one text and passed as the added part of
            // KnowledgeModify; KnowledgeDelete passes them as the removed part instead.
            feWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                feWindow.KnowledgeModify(string.Join("\r\n", kb), ""); //TextBox expects \r\n rather than \n on Windows
            }));
        }

        public void KnowledgeDelete(HashSet<string> kb)
        {
            feWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                feWindow.KnowledgeModify("", string.Join("\r\n", kb));
            }));
        }
    }
}
