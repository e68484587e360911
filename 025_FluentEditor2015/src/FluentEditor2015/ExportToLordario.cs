using FluentEditor2015.LordarioInterop;
using static Lordario.CNL.CNLTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;

namespace FluentEditor2015
{
    /// <summary>
    /// Collects editor sentences, or explicit add and remove lists, and uploads them to the
    /// Lordario connection held by the editor's module manager through a modal wait box.
    /// </summary>
    class ExportToLordario
    {
        FluentEditor2Window flntWnd;
        //Both remove and add the list of sentences to lordario. Independently or not.
        //The first list is for addition.
        List<String> sentencesToAdd = null;
        //The second list is for removal.
        List<String> sentencesToRemove = null;

        /// <summary>
        /// A null list leaves its field null. For additions, null means StartExporting reads the
        /// whole editor text instead.
        /// </summary>
        public ExportToLordario(FluentEditor2Window flntWnd, List<String> sentToAdd = null, List<String> sentToRemove = null)
        {
            this.flntWnd = flntWnd;
            if (sentToAdd != null)
                this.sentencesToAdd = sentToAdd;
            if (sentToRemove != null)
                this.sentencesToRemove = sentToRemove;
        }
        
        /// <summary>
        /// Method responsible for export to lordario.
        /// </summary>
        /// <param name="knowledgeVersion">Returns the version of the knowledge in lordario, if the export succeeds.</param>
        /// <param name="IsExport">Differentiates between standard Export to lordario and Add/Remove sentences from lordario.</param>
        /// <returns>Whether the export succeeded or not.</returns>
        public bool StartExporting(out long knowledgeVersion, bool IsExport = true)
        {
            // -1 is returned whenever the export fails or is cancelled.
            knowledgeVersion = -1;
            try
            {
                //An empty list of sentences to add
                //A higher level call will connect to Lordario to get these "dependencies" from there.
                string[] sentToAdd = new string[] { };
                if (sentencesToAdd != null)
                    sentToAdd = sentencesToAdd.ToArray();
                else
                    sentToAdd = getEditorText();//Gets all the sentences from the editor control.

                //An empty list of sentences to be removed from lordario
                string[] sentToRemove = new string[] {};
                if (sentencesToRemove != null)
                    sentToRemove = sentencesToRemove.ToArray();

                // Both lists empty is an error shown to the user and reported as false, so nothing
                // is sent to the server.
                if (sentToAdd.Length == 0 && sentToRemove.Length == 0)
                {
                    throw new Exception("You have to upload at least one sentence (not counting comments and annotations).");
                }

                //If we chose Export to Lordario, check if the signature is non empty. It better be empty. This is because we only export the
                // sentences in the Editor without necessarily checking for connecting to lordario, when we export.
                if (IsExport && flntWnd.currentModuleManager.connData.IsConnected && flntWnd.currentModuleManager.Signature.Count > 0)
                {
                    throw new InvalidOperationException("The current signature is not empty. If you want to export to Lordario the changes that you made to the current signature, please use the Save Module button.");
                }

                bool IsConnectedStatus=false;
                // connectToLordario runs only for a standard export; Add/Remove calls reuse the
                // existing connection with IsConnectedStatus left false.
                if (IsExport && !flntWnd.connectToLordario(out IsConnectedStatus, IsExport))
                {
                    return false;
                }
 
                //Get the path to the file or the path to the current directory and give it to the workingthread.
                string path = flntWnd.FilePath;
                // With an unsaved file the working thread gets the process's current directory
                // instead.
                if (String.IsNullOrEmpty(path)){
                    path = System.IO.Directory.GetCurrentDirectory();
                } 

                // The array order is the parameter contract for the EXPORTTOLORDARIO work type:
                // client, database name, additions, removals, connection flag, path.
                WaitBoxLordario ExportToLordarioWaitBox = new WaitBoxLordario(new object[] { flntWnd.currentModuleManager.connData.Lordario, flntWnd.currentModuleManager.connData.dbName, sentToAdd, sentToRemove, IsConnectedStatus, path }, WorkType.EXPORTTOLORDARIO);
                ExportToLordarioWaitBox.Owner = flntWnd;
                ExportToLordarioWaitBox.Open = true;
                bool? result = ExportToLordarioWaitBox.ShowDialog();
                //Once the wait box is closed, update lordario status label on the GUI.
                //In case of Disonnected we do not need to change anything.
                flntWnd.SetLordarioStatus(LordarioStatus.Connected);
                // A false or null dialog result falls through to return false with no message.
                if (result.HasValue && result.Value)
                {
                    string msg = "";
                    if (ExportToLordarioWaitBox.lastMessage != null)
                    {
                        msg = ExportToLordarioWaitBox.lastMessage;
                    }
                    else
                    {
                        msg = "Exported successfully " + ExportToLordarioWaitBox.workingThread.Result[0] +
                               " sentences to Lordario @" + this.flntWnd.currentModuleManager.connData.lordarioEndpoint;
                    }
                    MessageBox.Show(flntWnd, msg, "Sucessful export", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Result[0] holds the uploaded sentence count and Result[2] the knowledge
                    // version, which must be a boxed long for this cast to succeed.
                    knowledgeVersion = (long)ExportToLordarioWaitBox.workingThread.Result[2];
                    return true;
                }
            }
            catch (Exception ex)//Catches exceptions coming from lordario
            {
                //Popup a messagebox containing the error message
                //Extract the original message from the wrapper exception.
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Error;
                Exception ex_ = ex;
                // Only one level of wrapping is removed; deeper inner exceptions are not shown.
                if (ex.InnerException != null)
                {
                    ex_ = ex.InnerException;
                }
                MessageBox.Show(flntWnd, ex_.Message, "Error", button, icon);
            }
            return false;
        }

        //Force retrieve all lines (dont use caching), except for annotation lines. Annotation lines shall keep using the cache.
        //They need to be cached because each annotation line is really the entire serialization of annotations. This is the price
        //to pay to support annotations in this Editor until Lordario supports them.
        //Caching can not be used to compute the knowledgeProcessed label and the number of uploaded sentences LABELS,
        //because caching computes operations such as where edit- distance only for new lines vs previous lines.
        /// <summary>
        /// Uses the CNLTools Serfvice & Client to split the editor control's content into individual lines that are not comments,
        /// sentences extraneous to any ontology (i.e.- the N2DL says that the sentence does not belong to any ontology)
        /// merges the lines back together with the '\n' character and 
        /// returns a list of sentences retrieved from the content of the editor control.
        /// </summary>
        /// <returns>A list of sentences retrieved from the content of the editor control.</returns>
        public string[] getEditorText()
        {
            List<string> sentences = new List<string>();

            // splitSentences works on the full editor text each time, so annotation lines come out
            // as cache entries while ordinary lines are parsed again below.
            List<CacheLine> tempCacheLines = flntWnd.tools.splitSentences(flntWnd.CnlEditorControl.Text).ToList<CacheLine>();
            foreach (CacheLine item in tempCacheLines)
            {
                // Annotation lines are added without parsing, because each one holds a
                // serialization of the annotations rather than a sentence.
                if (item.isAnnotation)
                {
                    if (!String.IsNullOrWhiteSpace(item.text))//Ignore whitespaces.
                        sentences.Add(item.text);
                    continue;
                }
                try
                {
                    // A null parse result marks a line that belongs to no ontology, such as a
                    // comment, whitespace or a sentence that cannot be parsed.
                    var parseResult = flntWnd.tools.GetEN2DLAst(item.line, false, false, null);
                    if (parseResult == null)//This is an extraneous line with respect to any ontology. It can be: comment, whitespace, or impossible sentence.
                    {
                        //In the extraneous line, eliminate up until the first '\n' character if it is found.
                        //We need to do this elimination technique instead of subtracting entire lines.
                        //When a sentence has a comment after it for example, the sentence must be counted, whereas the comment part must NOT be counted.
                        int firstIndexOfLineBreak = item.line.IndexOf('\n');
                        // For example, "Every cat is an animal.\n// note" becomes "// note",
                        // dropping the first line; item.text is not added for this entry.
                        if (firstIndexOfLineBreak != -1)
                            item.line = item.line.Substring(firstIndexOfLineBreak + 1);
                        continue;//Skip.
                    }

                    if (!String.IsNullOrWhiteSpace(item.text))//Ignore whitespaces.
                        sentences.Add(item.text);//Add the sentence to list that will be exported.
                }
                catch (Exception)//comments exception or whitespaces exception
                { } //just do nothing, so it skips it.
            }

            //Additional code to handle annotation serialization export to Lordario.
            if (this.flntWnd.annotMan.GetAnnotationSubjects().Count != 0)
            {
                // All annotations are appended as one extra sentence at the end, after the editor
                // lines.
                sentences.Add(this.flntWnd.annotMan.SerializeAnnotations());
            }
            return sentences.ToArray();
        }
    }
}
