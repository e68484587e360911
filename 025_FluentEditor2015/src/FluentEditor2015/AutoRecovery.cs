/*
 * Keeps autosaved copies of open documents as "~name.tmp" files and offers them back after the
 * editor was closed without a clean exit. AtomicAutosave writes a document to a shared write file
 * in the temp directory and renames it over the document's temp file; AtomicClearRecoveryEntry
 * removes a temp file by renaming it to a shared delete file. Both run under one lock.
 * RecoveryStartup runs once: it scans recent files and the temp directory, collects temp files
 * newer than their originals into FilesToRecoverDict and passes them to RecoveryPane, after which
 * RecoverOrDiscard opens or drops each entry and schedules its temp file's removal. The file also
 * holds one-way WPF converters that map entity kinds to icons, a bold flag to a background brush,
 * and strings to text without quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using FluentEditor2015.UserSupport;

namespace FluentEditor2015
{
    /// <summary>
    /// Static holder of autosave and recovery state, shared by every editor window in the process.
    /// </summary>
    static class AutoRecovery
    {
        /// <summary>
        /// True when Fluent Editor has been closed not clearly
        /// </summary>
        public static bool InRecoveryMode
        {
            get { return recoveryMode; }
            set { recoveryMode = value; }
        }
        /// <summary>
        /// Set by RecoveryPane or startup code elsewhere; RecoverOrDiscard clears it once the pane
        /// has no entries left.
        /// </summary>
        private static bool recoveryMode = false;

        /// <summary>
        /// Serializes the write, rename and delete steps of AtomicAutosave and
        /// AtomicClearRecoveryEntry, which share the same "~Write.tmp" and "~Delete.tmp" files.
        /// </summary>
        static object temporaryTemporaryFilesLockObject = new Object();

        /// <summary>
        /// Maps an original path (or the temp-directory path of an unsaved document) to its temp
        /// file path. AtomicAddRecoveryEntry only adds entries here and never removes them.
        /// </summary>
        public static Dictionary<string, string> FilesToRecoverDict = new Dictionary<string, string>();

        /// <summary>
        /// One-shot guard: RecoveryStartup clears it before scanning, so a second call does nothing
        /// even if the first one failed.
        /// </summary>
        static bool performRecovery = true;
        /// <summary>
        /// Cleared by the "do not show again" checkbox; only the IO and access error handlers of
        /// RecoveryStartup read it.
        /// </summary>
        static bool ShowAutorecoveryErrors = true;
        public static readonly string ShowAutorecoveryErrorsText = "Do not show information about auto recovery errors again.";


        /// <summary>
        /// Chooses the key the autosave used: the saved path, or the temp-directory path built from
        /// the document name. Any error message returned by the string overload is dropped here.
        /// </summary>
        public static void AtomicClearRecoveryEntry(FluentEditor2Window window)
        {
            if (window.FilePath != null)
            {
                //Fluent Doc
                AtomicClearRecoveryEntry(window.FilePath);
            }
            else
            {
                //New doc
                AtomicClearRecoveryEntry(FileNameForUnsavedDoc(window.DocumentName));
            }
        }

        /// <summary>
        /// FilePath may me either original file path or name for unsaved document
        /// Returns null if method has finished with success
        /// </summary>
        public static string AtomicClearRecoveryEntry(string filename)
        {
            //lock temporary directory
            try
            {
                // The lock keeps an autosave from filling the shared delete file while this method
                // is using it.
                lock (temporaryTemporaryFilesLockObject)
                {
                    //create directory for temporary files
                    if (!Directory.Exists(TmpDirectoryForUnsavedDoc))
                    {
                        // Created here as well as in AtomicAutosave, so clearing works even before
                        // any autosave has run.
                        Directory.CreateDirectory(TmpDirectoryForUnsavedDoc);
                    }
                    // With a null name, the method only makes sure the directory exists and
                    // reports success.
                    if (filename != null)
                    {
                        string pFileNameTemp = TempFileName(filename);
                        // Removes any delete file left over from an earlier failed pass, because
                        // File.Move fails if the target already exists.
                        File.Delete(DeleteTempFileName);
                        if (File.Exists(pFileNameTemp))
                        {
                            // The rename frees the temp name in one step. The following delete
                            // removes the renamed copy; File.Delete does not throw when the file
                            // is missing.
                            File.Move(pFileNameTemp, DeleteTempFileName);
                        }
                        File.Delete(DeleteTempFileName);
                    }
                }
            }
            catch (IOException e)
            {
                return "Fluent Editor failed to discard autorecovery entries for some file. " + e.Message;
            }
            catch (UnauthorizedAccessException e)
            {
                return "Fluent Editor failed to discard autorecovery entries for some file. " + e.Message;
            }
            return null;//success
        }

        /// <summary>
        /// Opens the temp file when recover is true, then in both cases removes the entry from the
        /// pane and starts a timer that deletes the temp file later. IO and access errors detach
        /// any window still pointing at the temp file, and report the error only when an owner
        /// window is given.
        /// </summary>
        public static void RecoverOrDiscard(string filename, Window owner, bool recover = true)
        {
            string pFileNameTemp = TempFileName(filename);


            try
            {

                if (recover)
                {
                    if (File.Exists(pFileNameTemp))
                    {
                        // The recovered content is opened from the temp path itself. resetFileName
                        // is then called on the window found by that path, so the window stops
                        // carrying the temp name.
                        App.OpenFile(pFileNameTemp, true);
                        App.findFluenEditor2Window(pFileNameTemp).resetFileName();
                    }
                    else
                    {
                        MessageBox.Show("Cannot recover. The recovery file has been deleted.", "Auto recovery", MessageBoxButton.OK);
                    }
                }

                // Pane entries are matched by original path; after the last one is removed, the
                // editor leaves recovery mode.
                RecoveryPane.recFiles.RemoveWhere(x => x.OriginalFilePath.Equals(filename));

                if (RecoveryPane.recFiles.Count == 0)
                {
                    InRecoveryMode = false;
                }

                //delay deletion
                DispatcherTimer dt = new DispatcherTimer();
                dt.Tick += (object sender, EventArgs e) => { dt_Tick(sender, e, filename); };
                // The delay is one and a half autosave periods. For example, a 60000 ms period
                // gives 90000 ms, so the next autosave of a just-recovered document has already
                // run before the check in dt_Tick.
                dt.Interval = TimeSpan.FromMilliseconds(FluentEditor2Window.autosaveEveryMiliseconds * 1.5);
                dt.Start();
            }
            catch (IOException ex)
            {
                ManageTempFluentWindow(pFileNameTemp);
                if (owner != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        { MessageBoxPro.Show(owner,
                            "Fluent Editor failed to completely recover/discard an autosaved file. " + ex.Message,
                            "Auto recovery", MessageBoxButton.OK, MessageBoxImage.Exclamation, 
                            ShowAutorecoveryErrorsText, DoNotShowAutorecoveryErrors_Checked);
                        }));
                }

            }
            catch (UnauthorizedAccessException ex)
            {
                ManageTempFluentWindow(pFileNameTemp);
                if (owner != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        { MessageBoxPro.Show(owner, "Fluent Editor failed to completely recover/discard an autosaved file. " + ex.Message,
                            "Auto recovery", MessageBoxButton.OK, MessageBoxImage.Exclamation,
                            ShowAutorecoveryErrorsText, DoNotShowAutorecoveryErrors_Checked);
                        }));
                }
            }
        }
        /// <summary>
        /// Runs once per timer: it deletes the temp file only if no open window uses that path,
        /// either as a saved FilePath or as an unsaved document's temp-directory name. It then
        /// stops the timer either way, so the timer never fires twice.
        /// </summary>
        private static void dt_Tick(object sender, EventArgs e, string filename)
        {
            if (!App.getAllOpenedFEWindows().Any(x => (x.FilePath != null) && (x.FilePath == filename)
                || (FileNameForUnsavedDoc(x.DocumentName) == filename)))
            {
                AtomicClearRecoveryEntry(filename);
            }
            ((DispatcherTimer)sender).Stop();
        }

        /// <summary>
        /// FluentEditor2Window cannot point at temporary recovery file if  origin file has been deleted or just don't exist
        /// It must change filepath to null and documentname to "Unknown" if documentname is no provided
        /// </summary>
        private static void ManageTempFluentWindow(string TempFilePath)
        {
            // Looks up the window by the temp path. If the window is found, it gets a null path
            // and a fresh empty-document name, so later saves do not write into the recovery file.
            FluentEditor2Window fluWin = App.findFluenEditor2Window(TempFilePath);
            if (fluWin != null)
            {
                fluWin.setFileName(null, App.GetEmptyDocumentName());
            }
        }
        /// <summary>
        /// Asks the user only while recovery mode is on; the question is queued on the dispatcher
        /// so it appears after the current work. Answering No hands the remaining entries to
        /// RecoveryPane to discard.
        /// </summary>
        public static void DiscardRecoveries(FluentEditor2Window owner)
        {
            if (InRecoveryMode)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MessageBoxResult.No == MessageBox.Show("There are some files from previous sessions which have not been recovered properly. Do you want to keep them in the memory?",
                        "Auto recovery", MessageBoxButton.YesNo))
                    {
                        RecoveryPane.DiscardUnrecoveredFiles(owner);
                    }
                }));
            }
        }

        #region Path_functions

        /// <summary>
        /// Staging file that each autosave writes first; it shares the directory with unsaved
        /// documents' autosaves.
        /// </summary>
        private static string WriteTempFileName
        {
            get
            {
                return TmpDirectoryForUnsavedDoc + "~Write.tmp";
            }
        }

        /// <summary>
        /// Holding name that temp files are renamed to just before they are deleted.
        /// </summary>
        private static string DeleteTempFileName
        {
            get
            {
                return TmpDirectoryForUnsavedDoc + "~Delete.tmp";
            }
        }

        /// <summary>
        /// Returns path of temporary file for autosave process for saved doc
        /// </summary>
        private static string TempFileName(string filePath)
        {
            // Example: "C:\docs\plan.encnl" gives "C:\docs\~plan.tmp". The extension is dropped,
            // so two documents in one folder that differ only by extension share one temp file.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            return Path.Combine(Path.GetDirectoryName(filePath), "~" + fileNameWithoutExtension + ".tmp");
        }

        /// <summary>
        /// Return file path of temporary file for autosave process for a new doc
        /// </summary>
        private static string FileNameForUnsavedDoc(string documentName)
        {
            // Plain concatenation works because TmpDirectoryForUnsavedDoc always ends with a
            // separator.
            return TmpDirectoryForUnsavedDoc + documentName;
        }

        /// <summary>
        /// This directory contains autosave files and the six temporary files as well.
        /// </summary>
        internal static string TmpDirectoryForUnsavedDoc
        {
            get
            {
                // The trailing separator is what the "+" concatenations in this region rely on.
                return Path.Combine(Path.GetTempPath(), "Fluent Editor") + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Function checks if file is for recovery. Returns original name if name is in format "~Document<number>.tmp" and null in other case
        /// </summary>
        private static string CheckFileFromTmpDirectory(string tempFilepath)
        {
            string tempFilename = Path.GetFileName(tempFilepath);
            string documentword = "~Document";
            // Files without the prefix, such as "~Write.tmp" and "~Delete.tmp", fall through to
            // null.
            if (tempFilename.StartsWith(documentword))
            {
                //there could be a Document name
                Regex regex = new Regex(@"\d+");
                // Takes the first run of digits after the prefix. For example, "~Document12.tmp"
                // gives "12", and the method returns the temp-directory path "Document12.encnl",
                // whose TempFileName is that same "~Document12.tmp".
                Match match = regex.Match(tempFilename.Substring(documentword.Length));
                if (match.Success)
                {
                    //filename is proper
                    return FileNameForUnsavedDoc("Document" + match.Value + ".encnl");
                }

            }
            return null;
        }

        /// <summary>
        /// Function returns if file exists and adds file path to recordIds
        /// </summary>
        /// <param name="filename">Peoper filename (not temporary)</param>
        /// <returns>True if file exists and was added to recordIds</returns>
        private static bool AtomicAddRecoveryEntry(string filename)
        {
            // Works on the original path; the temp path is derived from it with TempFileName.
            string tempFilepath = TempFileName(filename);
            bool exists = File.Exists(tempFilepath);
            bool originalExists = File.Exists(filename);
            bool AddFile = false;
            if (exists)
            {
                // A temp file counts only if the original is gone or the temp file was written
                // later than the original. A temp file older than the last real save is ignored.
                if (!originalExists || (originalExists && File.GetLastWriteTime(tempFilepath) > File.GetLastWriteTime(filename)))
                {
                    // Duplicates are skipped and return false, so true means "newly added by this
                    // call".
                    if (!FilesToRecoverDict.ContainsKey(filename))
                    {
                        FilesToRecoverDict.Add(filename, TempFileName(filename));
                        AddFile = true;
                    }
                }
            }
            return AddFile;
        }
        #endregion Path_functions

        /// <summary>
        /// Scans twice: recent-file paths are checked next to their originals, and temp-directory
        /// names matching "~Document&lt;digits&gt;" are mapped back to unsaved-document paths.
        /// Everything found reaches the pane in one GenerateRecoveries call.
        /// </summary>
        public static void RecoveryStartup()
        {
            if (performRecovery)
            {
                performRecovery = false;
                try
                {
                    // AtomicAddRecoveryEntry's result is ignored here, because the dictionary
                    // itself collects the hits.
                    foreach (RecentFileItem rec in FluentEditor2Window.RecentFileList)
                    {
                        AtomicAddRecoveryEntry(rec.FileFullPath);
                    }
                    if (Directory.Exists(TmpDirectoryForUnsavedDoc))
                    {
                        string[] filenames = System.IO.Directory.GetFiles(TmpDirectoryForUnsavedDoc);
                        foreach (var pTempFilepath in filenames)
                        {
                            string pFilepath = CheckFileFromTmpDirectory(pTempFilepath);
                            if (pFilepath != null)
                            {
                                AtomicAddRecoveryEntry(pFilepath);
                            }
                        }
                    }

                    // This call sits inside the try block, so if any scan step throws, the pane
                    // gets no entries at all.
                    RecoveryPane.GenerateRecoveries(FilesToRecoverDict);
                }
                catch (IOException ex)
                {
                    if (ShowAutorecoveryErrors)
                    {
                        // Queued on the dispatcher so the message shows after startup work, and
                        // only while the user has not turned these messages off.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MessageBoxPro.Show("Autorecovery of some files failed. " + ex.Message,
                        "Auto recovery", MessageBoxButton.OK, MessageBoxImage.Exclamation,
                        ShowAutorecoveryErrorsText, DoNotShowAutorecoveryErrors_Checked);
                            }));
                    }

                }
                catch (UnauthorizedAccessException ex)
                {
                    if (ShowAutorecoveryErrors)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MessageBoxPro.Show("Autorecovery of some files failed. " + ex.Message,
                        "Auto recovery", MessageBoxButton.OK, MessageBoxImage.Exclamation,
                        ShowAutorecoveryErrorsText, DoNotShowAutorecoveryErrors_Checked);
                            }));
                    }
                }
                catch (Exception)
                {
                    // Any other exception is reported at once, whatever ShowAutorecoveryErrors
                    // says. Because performRecovery is already false, no further scan happens.
                    MessageBoxPro.Show("Autorecovery of some files failed. Further autorecovery will be skipped.",
                            "Auto recovery", MessageBoxButton.OK, MessageBoxImage.Exclamation,
                    ShowAutorecoveryErrorsText, DoNotShowAutorecoveryErrors_Checked);
                }
            }

        }

        /// <summary>
        /// Returns true if the file already has a pane entry, or if a newer temp file was just
        /// found and a single-entry recovery was created for it. A path already in
        /// FilesToRecoverDict but no longer in the pane returns false, because the add reports a
        /// duplicate.
        /// </summary>
        public static bool CheckFileForRecovery(string filepath)
        {
            if (RecoveryPane.recFiles.Any(file => file.OriginalFilePath == filepath))
            {
                return true;
            }
            else
            {
                if (AtomicAddRecoveryEntry(filepath))
                {
                    // Safe to index by the path, because a true result means
                    // AtomicAddRecoveryEntry has just added this key.
                    RecoveryPane.GenerateRecoveries(new Dictionary<string, string>() { {filepath, FilesToRecoverDict[filepath]} });
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unsaved documents are keyed by their temp-directory path, so for example "Document3"
        /// ends up as "~Document3.tmp" there. All IO and access errors are swallowed, so a failed
        /// autosave leaves the previous temp file in place.
        /// </summary>
        public static void AtomicAutosave(string filepath, FluentEditor2Window fluentWnd)
        {
            if (filepath == null) //new document
            {
                filepath = FileNameForUnsavedDoc(fluentWnd.DocumentName);
            }
            string pFileNameTemp = TempFileName(filepath);
            try
            {
                //lock temporary directory
                lock (temporaryTemporaryFilesLockObject)
                {//create directory for temporary files
                    if (!Directory.Exists(TmpDirectoryForUnsavedDoc))
                    {
                        Directory.CreateDirectory(TmpDirectoryForUnsavedDoc);
                    }
                    // The document is written to the shared staging file first; if SaveFile
                    // reports failure, the existing temp file is left untouched.
                    if (fluentWnd.SaveFile(WriteTempFileName, false, false))
                    {
                        if (File.Exists(pFileNameTemp))
                        {
                            // Same delete-file sequence as AtomicClearRecoveryEntry. It empties
                            // the temp name, because File.Move cannot overwrite the target.
                            File.Delete(DeleteTempFileName);
                            File.Move(pFileNameTemp, DeleteTempFileName);
                            File.Delete(DeleteTempFileName);
                        }
                        File.Move(WriteTempFileName, pFileNameTemp);
                    }
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }//silent catch
        }

        /// <summary>
        /// Handler given to every MessageBoxPro call in this class as the action for its checkbox.
        /// </summary>
        public static void DoNotShowAutorecoveryErrors_Checked(object sender, RoutedEventArgs e)
        {
            ShowAutorecoveryErrors = false;
        }
    }
    /// <summary>
    /// Maps a reference-level string to an icon. Any string not listed gets the general instance
    /// icon; the value must be a non-null string, or the Equals call throws.
    /// </summary>
    class ConverterForRefElements : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The converter keeps no state, so one shared object serves every binding.
        /// </summary>
        public static ConverterForRefElements Instance = new ConverterForRefElements();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string RefLevel = value as string;
            if (RefLevel.Equals("TopConcept"))
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_class_general.png"));
            }
            else if (RefLevel.Equals("TopAttribute"))
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_attribute_general.png"));
            }
            else if (RefLevel.Equals("TopRole"))
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_roles_general.png"));
            }
            else if (RefLevel.Equals("Concepts"))
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_class.png"));
            }
            else if (RefLevel.Equals("Roles"))
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_role.png"));
            }
            else if (RefLevel.Equals("Instances"))
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_instance.png"));
            }
            else
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_instance_general.png"));
            }
        }
        /// <summary>
        /// One-way only; a two-way binding that writes back will throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Cannot convert back");
        }
    }

    /// <summary>
    /// True gives an opaque light grey brush (ARGB 255, 221, 221, 221). False, null or a value that
    /// is not a bool all give white.
    /// </summary>
    class FormatBackgroundColorConverter : System.Windows.Data.IValueConverter
    {
        public static FormatBackgroundColorConverter Instance = new FormatBackgroundColorConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? isBold = value as bool?;
            if (isBold.HasValue && isBold.Value)
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 221, 221, 221));
            }
            else
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Cannot convert back");
        }
    }

    /// <summary>
    /// Strips every double quote, for example "\"Person\"" becomes "Person"; the value must be a
    /// non-null string.
    /// </summary>
    class FormatShownTextConverter : System.Windows.Data.IValueConverter
    {
        public static FormatShownTextConverter Instance = new FormatShownTextConverter();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as string).Replace("\"", "");
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Cannot convert back");
        }
    }

    /// <summary>
    /// Checks MyType before Kind, so a node whose MyType is CONCEPT, ATTRIBUTE or ROLE always gets
    /// a general icon, whatever its Kind. Only nodes that match none of these fall through to the
    /// Kind checks, and then to the general instance icon. The value must be a TaxonomyNode, or the
    /// first field access throws.
    /// </summary>
    class ConverterForTaxonomyTree : System.Windows.Data.IValueConverter
    {
        public static ConverterForTaxonomyTree Instance = new ConverterForTaxonomyTree();
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CNL.NET.TaxonomyNode tn = (value as CNL.NET.TaxonomyNode);
            if (tn.MyType == CNL.NET.TaxonomyNode.NodeType.CONCEPT)
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_class_general.png"));
            }
            else if (tn.MyType == CNL.NET.TaxonomyNode.NodeType.ATTRIBUTE)
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_attribute_general.png"));
            }
            else if (tn.MyType == CNL.NET.TaxonomyNode.NodeType.ROLE)
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_roles_general.png"));
            }
            else if (tn.Kind == Lordario.ARS.EntityKind.CONCEPT)
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_class.png"));
            }
            else if (tn.Kind == Lordario.ARS.EntityKind.ROLE)
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_role.png"));
            }
            else if (tn.Kind == Lordario.ARS.EntityKind.INDIVIDUAL)
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_instance.png"));
            }
            else
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/Images/2014/entity_instance_general.png"));
            }
        }
        /// <summary>
        /// One-way only, like the other converters in this file.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException("Cannot convert back");
        }
    }
}
