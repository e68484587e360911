/*
 * Lists document templates in the backstage and creates documents from them. On a background
 * thread, LoadDocumentTemplates fills the static documentTemplates collection from several
 * sources: the embedded blank template, then .template zip files in the program's Templates
 * folder, the configured template paths and the download folder. It then raises
 * OnTemplatesRefreshed so each subscribed instance rebinds its lists on the UI thread. The search
 * box filters the local list from documentTemplatesCpy, a snapshot taken after loading, and
 * queries OntologiesLibraryClient for remote entries. Double-clicking a remote entry downloads its
 * zip into the download folder on a worker thread, reads it back and opens a new document from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using FluentEditor2015.RemoteTemplateService;
using Ionic.Zip;
using System.Xml;
using Fluent;

namespace FluentEditor2015.Backstage
{
    /// <summary>
    /// Interaction logic for BackstageNewControl.xaml
    /// </summary>
    public partial class BackstageNewControl : UserControl
    {

        /// <summary>
        /// Cached result of IsInDesignModeStatic; null until that property is first read.
        /// </summary>
        private static System.Nullable<bool> _isInDesignMode;

        /// <summary>
        /// Folder under the roaming application-data folder where downloaded remote templates are
        /// saved; LoadDocumentTemplates later loads them from here as local ones.
        /// </summary>
        private static string temps_dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ExampleVendor\FluentEditor2015\DownloadedTemplates";

        /// <summary>
        /// Templates shown in listTemplates, shared by all instances because the field is static.
        /// LoadDocumentTemplates replaces it with a new collection, while SearchInLocalTemplates
        /// clears and refills it in place to filter the list.
        /// </summary>
        private static ObservableCollection<DocumentTemplate> documentTemplates = new ObservableCollection<DocumentTemplate>();
        /// <summary>
        /// Snapshot of all loaded local templates, taken at the end of LoadDocumentTemplates, so a
        /// search can always refill documentTemplates from the full set.
        /// </summary>
        private static ObservableCollection<DocumentTemplate> documentTemplatesCpy = new ObservableCollection<DocumentTemplate>();
        /// <summary>
        /// Remote search results bound to remoteTemplates, changed by Dispatcher callbacks queued
        /// from ShowServiceTemplate.
        /// </summary>
        private static ObservableCollection<DocumentTemplate> documentRemoteTemplates = new ObservableCollection<DocumentTemplate>();
        /// <summary>
        /// Serializes LoadDocumentTemplates when several refresh threads run at once, so one load's
        /// replacement of documentTemplates does not interleave with another load's adds.
        /// </summary>
        private static readonly object templatesLoadLock = new object();

        /// <summary>
        /// True while the search box shows its gray placeholder instead of user text; it starts
        /// true, so the first focus clears the initial text.
        /// </summary>
        private bool _txtSearchTemplateEmpty = true;
        
        /// <summary>
        /// One template as shown in either list: metadata from template.xml, a thumbnail image and,
        /// for search results, a download link.
        /// </summary>
        public class DocumentTemplate
        {
            public String Name { get; set; }
            public String Description { get; set; }
            public String Author { get; set; }
           public DateTime Date { get; set; }
            /// <summary>
            /// Path of the .template zip. It is null for the embedded blank template; for a remote
            /// entry it holds the template name until GetNShowServiceTemplate sets the downloaded
            /// path.
            /// </summary>
            public String TemplateFilePath { get; set; }
            public String RootDocument { get; set; }
            public BitmapImage ThumbnailImage { get; set; }
            public BitmapImage PreviewImage { get; set; }
            /// <summary>
            /// Set only for entries built from remote search results; the double-click handler
            /// downloads only entries with this flag.
            /// </summary>
            public Boolean isRemote { get; set; }
            public String RemoteURI{ get; set;}

            /// <summary>
            /// Reads the Name, Description, Author, RootDocument and Date attributes of the
            /// document's first child node. A missing attribute throws a NullReferenceException,
            /// and Date is parsed with the current culture's rules.
            /// </summary>
            public DocumentTemplate(string fileName, XmlDocument xmlDoc)
            {
                TemplateFilePath = fileName;
                Name = xmlDoc.FirstChild.Attributes["Name"].Value;
                Description = xmlDoc.FirstChild.Attributes["Description"].Value;
                Author = xmlDoc.FirstChild.Attributes["Author"].Value;
                RootDocument = xmlDoc.FirstChild.Attributes["RootDocument"].Value;
                Date = DateTime.Parse(xmlDoc.FirstChild.Attributes["Date"].Value);
           }
            /// <summary>
            /// Used for remote entries, whose other fields are filled in one by one from the search
            /// result.
            /// </summary>
            public DocumentTemplate(string fileName)
            {
                TemplateFilePath = fileName;
            }

            /// <summary>
            /// OnLoad makes the decoder read the whole stream during EndInit, so the caller may
            /// dispose the stream afterwards. Freezing lets an image built on a loader thread be
            /// displayed on the UI thread.
            /// </summary>
            internal void LoadThumbnail(Stream stream)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = stream;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                ThumbnailImage = image;
            }
        }

        /// <summary>
        /// Starts the background template load and hooks this instance to the static refresh event,
        /// so its lists are rebound once loading finishes.
        /// </summary>
        public BackstageNewControl()
        {
            InitializeComponent();
            RefreshDocumentTemplates();
            txtSearchTemplate.Initialize(new HintsForTemplates());
            OnTemplatesRefreshed += BackstageNewControl_OnTemplatesRefreshed;
        }

        private void BackstageNewControl_OnTemplatesRefreshed(object sender, EventArgs e)
        {
            // The event is raised on the loader thread, so rebinding is queued to the UI thread.
            // Rebinding is needed because LoadDocumentTemplates puts a new collection in
            // documentTemplates instead of refilling the old one.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    listTemplates.ItemsSource = documentTemplates;
                    remoteTemplates.ItemsSource = documentRemoteTemplates;
                }));
        }

        /// <summary>
        /// Sets both static collections to null, which affects every instance of the control.
        /// </summary>
        public void ClearDocumentTemplates()
        {
            documentTemplates = null;
            documentRemoteTemplates = null;
        }

        /// <summary>
        /// Creates a document from the selected local template; with no selection, null is passed
        /// on to CreateNewFromTemplate.
        /// </summary>
        private void btnDocument_Click(Object sender, RoutedEventArgs e)
        {
            createFromTemplate(this.listTemplates.SelectedItem as DocumentTemplate);
        }

        /// <summary>
        /// The local list takes precedence: when both lists have a selection, the summary describes
        /// the local one. With neither selected, the summary is emptied and hidden.
        /// </summary>
        private void listTemplates_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (this.listTemplates.SelectedItem != null)
            {
                DocumentTemplate docTemp = this.listTemplates.SelectedItem as DocumentTemplate;
                String name = docTemp.Name;
                String authorT = docTemp.Author;
                String dateT = docTemp.Date.ToShortDateString();
                String descrT = docTemp.Description;
                this.aboutSelected.Text = String.Format("File: {0}    Author: {1}    Date: {2}    Description: {3}", name, authorT, dateT, descrT);
                this.AboutSelected.Visibility = Visibility.Visible;
            }
            else if(this.remoteTemplates.SelectedItem != null)
            {
                DocumentTemplate docTemp = this.remoteTemplates.SelectedItem as DocumentTemplate;
                String name = docTemp.Name;
                String authorT = docTemp.Author;
                String dateT = docTemp.Date.ToShortDateString();
                String descrT = docTemp.Description;
                this.aboutSelected.Text = String.Format("File: {0}    Author: {1}    Date: {2}    Description: {3}", name, authorT, dateT, descrT);
                this.AboutSelected.Visibility = Visibility.Visible;
            }
            else
            {
                this.aboutSelected.Text = "";
                this.AboutSelected.Visibility = Visibility.Collapsed;
            }

        }

        

        /// <summary>
        /// One handler serves both lists, told apart by sender, and a click whose OriginalSource is
        /// the list control itself is ignored. Local templates open at once. Remote ones show
        /// waitBox and are downloaded on a new thread, so the UI stays responsive during the
        /// download.
        /// </summary>
        private void listTemplates_MouseDoubleClick(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender != this.remoteTemplates && e.OriginalSource != this.listTemplates && this.listTemplates.SelectedItem is DocumentTemplate)
            {
                DocumentTemplate docTemp = this.listTemplates.SelectedItem as DocumentTemplate;
                createFromTemplate(docTemp);
                return;
            }

            if (e.OriginalSource != this.remoteTemplates && this.remoteTemplates.SelectedItem is DocumentTemplate)
            {
                DocumentTemplate docTemp = this.remoteTemplates.SelectedItem as DocumentTemplate;
                if(docTemp.isRemote)
                {
                    waitBox.Visibility = Visibility.Visible;
                    new Thread(() => GetNShowServiceTemplate(docTemp)).Start();
                }
            }
        }

        

        /// <summary>
        /// Gets a window from App, has it build the new document from the template, then closes the
        /// backstage this control sits in.
        /// </summary>
        private void createFromTemplate(DocumentTemplate docTemplate)
        {

            FluentEditor2Window fe = App.newOrEmptyFluentEditor2Window();
            fe.CreateNewFromTemplate(docTemplate);
            this.MyBackstage.IsOpen = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Loads templates on a new thread, and does nothing in design mode. The lock keeps
        /// concurrent loads in sequence; the event is raised after the lock is released, with a
        /// null sender.
        /// </summary>
        internal static void RefreshDocumentTemplates()
        {
            if (IsInDesignModeStatic)
                return;
            var thread = new Thread(() =>
                                    {
                                        lock (templatesLoadLock)
                                        {
                                            LoadDocumentTemplates();
                                        }
                                        // Copying the delegate to a local keeps it from becoming
                                        // null between the check and the call if a handler is
                                        // removed meanwhile.
                                        EventHandler handler = OnTemplatesRefreshed;
                                        if (handler != null)
                                            handler.Invoke(null, new EventArgs());
                                    });
            thread.Start();
        }

        private static event EventHandler OnTemplatesRefreshed;

        /// <summary>
        /// Entries are added in this order: the embedded blank template, the program's Templates
        /// folder, each configured path, then the download folder. A file that cannot be read, or
        /// that lacks template.xml or thumbnail.png, is skipped by the empty catch blocks; a
        /// failure on the blank template stops the whole load.
        /// </summary>
        private static void LoadDocumentTemplates()
        {
            documentTemplates = new ObservableCollection<DocumentTemplate>();
            // generating path for templates located in program directory
            System.Uri codeBase = new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            
            // A null file name makes LoadDocTemplateFromZipStream read the blank template from the
            // application resources.
            LoadDocTemplateFromZipStream(null);

            // The Templates folder next to the executing assembly, found through the assembly's
            // code base URI.
            foreach (string file in Directory.EnumerateFiles(Path.GetDirectoryName(codeBase.LocalPath) + "\\Templates", "*.template"))
            {
                try
                {
                    LoadDocTemplateFromZipStream(file);
                }
                catch (Exception e)
                {

                }
            }            

            // With no configured paths, the user profile's FluentEditor2015 folder is created if
            // needed, added as the single path and saved to settings, so later loads find it.
            if (Properties.Settings.Default.TemplatesPath == null)
                Properties.Settings.Default.TemplatesPath = new System.Collections.Specialized.StringCollection();

            if (Properties.Settings.Default.TemplatesPath.Count.Equals(0))
            {
                string sUserPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\FluentEditor2015";
                if (!Directory.Exists(sUserPath))
                {
                    Directory.CreateDirectory(sUserPath);
                }
                Properties.Settings.Default.TemplatesPath.Add(sUserPath);
                Properties.Settings.Default.Save();
            }

            if (Properties.Settings.Default.TemplatesPath != null)
            {
                foreach (String path in Properties.Settings.Default.TemplatesPath)
                {
                    if (!String.IsNullOrEmpty(path) && Directory.Exists(path))
                    {
                        foreach (string file in Directory.EnumerateFiles(path, "*.template"))
                        {
                            try
                            {
                                LoadDocTemplateFromZipStream(file);
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
            }
            // Downloaded templates are loaded last, so they appear after all other local ones.
            if (!String.IsNullOrEmpty(temps_dir) && Directory.Exists(temps_dir))
            {
                foreach (string file in Directory.EnumerateFiles(temps_dir, "*.template"))
                {
                    try
                    {
                        LoadDocTemplateFromZipStream(file);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }

            // The snapshot is a new collection holding the same template objects, so filtering
            // documentTemplates later leaves it whole.
            documentTemplatesCpy = new ObservableCollection<DocumentTemplate>(documentTemplates);
        }


        /// <summary>
        /// Downloads the text at URI and treats each line, with carriage returns stripped, as a
        /// file name. For each name ending in .template, it fetches the file by replacing
        /// TemplateList.txt in the URI with that name. Non-empty files are saved into
        /// templateDirectory and added to documentTemplates. A WebException ends the whole run
        /// silently, keeping files already saved.
        /// </summary>
        private static void GetRemoteTemplates(string URI, string templateDirectory)
        {
            try
            {
                HttpWebResponse response = (HttpWebResponse)((HttpWebRequest)WebRequest.Create(URI)).GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream());

                List<String> bsc = sr.ReadToEnd().Split('\n').ToList<string>();
                foreach (string templateFile in bsc)
                {
                    String filename = templateFile.Replace("\r", "");

                    if (filename.EndsWith(".template") && IsPlainFileName(filename))
                    {

                        String saveTo = templateDirectory + "\\" + filename;
                        String templListFilename = "TemplateList.txt";
                        Stream templFileStream = ((HttpWebResponse)((HttpWebRequest)WebRequest.Create(URI.Replace(templListFilename, filename))).GetResponse()).GetResponseStream();

                        // Copying into a MemoryStream gives a known Length, so an empty response
                        // is not written to disk.
                        MemoryStream templateFileStreamCpy = new MemoryStream();
                        templFileStream.CopyTo(templateFileStreamCpy);

                        if (templateFileStreamCpy.Length > 0)
                        {
                            SaveMemoryStream(templateFileStreamCpy, saveTo);
                            LoadDocTemplateFromZipStream(saveTo);
                        }
                    }
                }

            }
            catch (WebException e)
            {
            }
        }

        /// <summary>
        /// Rejects null, empty and any name holding a character invalid in file names, which
        /// include the path separators. For example, 'a/b.template' fails, so a name cannot lead
        /// outside the target folder.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !String.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// File.Create replaces an existing file of the same name. WriteTo writes the whole buffer
        /// whatever the stream's Position, so a stream left at its end by CopyTo is still written
        /// in full.
        /// </summary>
        public static void SaveMemoryStream(MemoryStream ms, string FileName)
        {
            FileStream outStream = File.Create(FileName);
            ms.WriteTo(outStream);
            outStream.Flush();
            outStream.Close();
        }

        /// <summary>
        /// Reads once, then caches, the default value registered for
        /// DesignerProperties.IsInDesignModeProperty on FrameworkElement; that default is true when
        /// the control runs inside a designer.
        /// </summary>
        public static Boolean IsInDesignModeStatic
        {
            get
            {
                if (!_isInDesignMode.HasValue)
                {
                    var prop = DesignerProperties.IsInDesignModeProperty;
                    _isInDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;
                }

                return _isInDesignMode.Value;
            }
        }

        /// <summary>
        /// Relative resource path of the embedded blank template, used whenever a null file name
        /// reaches the loaders.
        /// </summary>
        private static string BlankTemplateFileName = @"Templates/Blank document.template";


        /// <summary>
        /// Reads template.xml and thumbnail.png from a .template zip into a new DocumentTemplate
        /// and appends it to documentTemplates. First throws InvalidOperationException when either
        /// entry is missing, so nothing is added for such a file.
        /// </summary>
        private static DocumentTemplate LoadDocTemplateFromZipStream(string fileName)
        {
            DocumentTemplate result;
            ZipFile zip;
            if (fileName == null)
            {
                zip = ZipFile.Read(Application.GetResourceStream(new Uri(BlankTemplateFileName, UriKind.Relative)).Stream);
            }
            else
            {
                zip = ZipFile.Read(fileName);
            }
            ZipEntry zipEntry = zip.SelectEntries("template.xml").First();
            using(Stream extracted = new MemoryStream())
            {
                zipEntry.Extract(extracted);
                // Extraction leaves the position at the end; rewinding lets the XML loader read
                // from the start.
                extracted.Seek(0, SeekOrigin.Begin);
                    
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by template.xml are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(extracted);
                result = new DocumentTemplate(fileName, xmlDoc);
            }
            zipEntry = zip.SelectEntries("thumbnail.png").First();
            using(Stream extracted = new MemoryStream())
            {
                zipEntry.Extract(extracted);
                extracted.Seek(0, SeekOrigin.Begin);


                result.LoadThumbnail(extracted);
            }
            documentTemplates.Add(result);
            return result;
        }

        /// <summary>
        /// Reads a template the same way as LoadDocTemplateFromZipStream, but only returns the
        /// result and does not add it to documentTemplates. GetNShowServiceTemplate uses it on a
        /// worker thread for a downloaded file.
        /// </summary>
        internal static DocumentTemplate LoadSingleDocTemplate(string fileName)
        {
            DocumentTemplate result;
            ZipFile zip;
            if (fileName == null)
            {
                zip = ZipFile.Read(Application.GetResourceStream(new Uri(BlankTemplateFileName, UriKind.Relative)).Stream);
            }
            else
            {
                zip = ZipFile.Read(fileName);
            }
            ZipEntry zipEntry = zip.SelectEntries("template.xml").First();
            using (Stream extracted = new MemoryStream())
            {
                zipEntry.Extract(extracted);
                extracted.Seek(0, SeekOrigin.Begin);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(extracted);
                result = new DocumentTemplate(fileName, xmlDoc);
            }
            zipEntry = zip.SelectEntries("thumbnail.png").First();
            using (Stream extracted = new MemoryStream())
            {
                zipEntry.Extract(extracted);
                extracted.Seek(0, SeekOrigin.Begin);


                result.LoadThumbnail(extracted);
            }
            return result;
        }

        /// <summary>
        /// Exposes the relative resource path of the embedded blank template.
        /// </summary>
        public static string getBlankTemplateFileName()
        {
            return BlankTemplateFileName;
        }

        /// <summary>
        /// Clears only the placeholder, so text the user typed survives a refocus, and switches to
        /// black text for input.
        /// </summary>
        private void txtSearchTemplate_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_txtSearchTemplateEmpty)
                txtSearchTemplate.Text = "";

            txtSearchTemplate.Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// An empty box gets the gray placeholder back and the flag set, so the next focus clears
        /// it again.
        /// </summary>
        private void txtSearchTemplate_LostFocus(object sender, RoutedEventArgs e)
        {
            _txtSearchTemplateEmpty = txtSearchTemplate.Text.Length == 0;
            if (_txtSearchTemplateEmpty)
            {
                txtSearchTemplate.Foreground = System.Windows.Media.Brushes.Gray;
                txtSearchTemplate.Text = "Search online for templates";
            }

        }

        /// <summary>
        /// Return empties the box, and marking it handled stops further processing of the key.
        /// </summary>
        private void txtSearchTemplate_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                txtSearchTemplate.Text = "";
                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks up the logical parents to the nearest Fluent.Backstage; returns null when the
        /// control is not inside one.
        /// </summary>
        private Fluent.Backstage MyBackstage
        {
            get
            {
                FrameworkElement parent = this.Parent as FrameworkElement;

                while (parent != null && !(parent is Fluent.Backstage)) 
                {
                    parent = parent.Parent as FrameworkElement;
                }
                return parent as Fluent.Backstage;
            }
        }

        /// <summary>
        /// Converts a System.Drawing.Bitmap to a BitmapImage (sort of) needed for use in WPF applications
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private BitmapImage ToBitmapImage(Bitmap bitmap)
        {
            // The bitmap is encoded as PNG and read back. OnLoad decodes it during EndInit, before
            // the using block disposes the stream; freezing lets the image, built on the search
            // task's thread, be shown on the UI thread.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

                memoryStream.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
            
        }

        /// <summary>
        /// Non-empty text starts a remote search and labels both lists with it; empty text resets
        /// the labels and hides RemotesGrid. In both cases the local list is filtered on a task and
        /// the summary line is hidden.
        /// </summary>
        private void txtSearchTemplate_SearchClick(object sender, EventArgs e)
        {
            string template = (sender as Drasatro.HintedTextBox).txtText.Text;
            if (!string.IsNullOrEmpty(template))
            {
                // Remotes Grid and their label
                lSearched.Text = "Local templates   searched: " + template;
                rSearched.Text = "Remote templates   searched: " + template;

                // Search in services
                new Task(() => { ShowServiceTemplate(template); }).Start();

            }
            else
            {
                
                lSearched.Text = "Local templates";
                rSearched.Text = "Remote templates";
                this.RemotesGrid.Visibility = Visibility.Collapsed;
                
            }

            // An empty pattern matches every name, so clearing the search restores the full local
            // list.
            new Task(() => { SearchInLocalTemplates(template); }).Start();
            this.AboutSelected.Visibility = Visibility.Collapsed;
            
        }

        /// <summary>
        /// Treats the search text as a case-insensitive regular expression; for example, 'let'
        /// matches a template named 'Letter'. The clear and each add are queued to the Dispatcher
        /// at the same priority and run in that order, leaving only the matches from
        /// documentTemplatesCpy.
        /// </summary>
        private void SearchInLocalTemplates(string template)
        {
            Regex templateRegex = new Regex(template, RegexOptions.IgnoreCase);
            // Search in local templates and copy matching to Env list
            this.Dispatcher.BeginInvoke(
                new Action(() => 
                {
                    documentTemplates.Clear();
                }));

            foreach (DocumentTemplate document in documentTemplatesCpy)
            {
                if (templateRegex.IsMatch(document.Name))
                {
                    this.Dispatcher.BeginInvoke(
                        new Action(() => 
                            {
                                documentTemplates.Add(document);
                            }));
                }
                
            }
        }

        /// <summary>
        /// Runs on a task. It clears the remote list, asks OntologiesLibraryClient for matches,
        /// downloads each result's icon synchronously and queues a remote DocumentTemplate to the
        /// UI thread. Any exception stops the remaining results and is shown in a message box whose
        /// title names the exception's kind.
        /// </summary>
        private void ShowServiceTemplate(string template)
        {
            try
            {
                // Clear listview and search 
                this.Dispatcher.BeginInvoke(
                        new Action(() => 
                        { 
                            documentRemoteTemplates.Clear();
                        }));


                OntologiesLibraryClient client = new OntologiesLibraryClient();
                int rs = 0;
                foreach (OntologyDescription od in client.Search(template, 1, out rs))
                {
                    // First templates
                    string templateName = od.Name;
                    BitmapImage bImg;
                    using (WebResponse iconResponse = System.Net.WebRequest.Create(od.IconLink).GetResponse())
                    using (Stream iconStream = iconResponse.GetResponseStream())
                    using (System.Drawing.Bitmap icon = new Bitmap(iconStream))
                    {
                        bImg = ToBitmapImage(icon);
                    }


                    // Document template
                    DocumentTemplate docTempT = new DocumentTemplate(templateName);
                    // The constructor stored the name as TemplateFilePath; GetNShowServiceTemplate
                    // replaces it with the real path after downloading.
                    docTempT.Name = templateName;
                    docTempT.Description = od.Description;
                    docTempT.Author = od.Author;
                    docTempT.Date = od.PublicationDate;
                    docTempT.RemoteURI = od.DownloadLink;
                    docTempT.ThumbnailImage = bImg;
                    docTempT.PreviewImage = bImg;
                    docTempT.isRemote = true;

                    this.Dispatcher.BeginInvoke(
                        new Action(() => 
                        {
                            this.RemotesGrid.Visibility = Visibility.Visible;

                            // Check if doesn't exist
                            bool shouldAdd = false;
                            // shouldAdd becomes true when an entry with the same name is already
                            // listed, and the new entry is added only while it stays false, so a
                            // repeated name shows once.
                            foreach (DocumentTemplate dToAdd in documentRemoteTemplates)
                            {
                                if (dToAdd.Name.Equals(docTempT.Name))
                                {
                                    shouldAdd = true;
                                }
                            }
                            if (!shouldAdd) documentRemoteTemplates.Add(docTempT);
                        }));
                }

            }
            catch (System.Net.WebException we)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        MessageBox.Show("An error occurred while asking about remote templates.", "Web exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
            }
            catch (System.TimeoutException te)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        MessageBox.Show("An error occurred while asking about remote templates.", "Timeout exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
            }
            catch (Exception e)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        MessageBox.Show("Some error occurred while asking about remote templates.", "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
            }
        }

        /// <summary>
        /// Get server template and create a new document from it
        /// </summary>
        /// <param name="TempDoc"></param>
        private void GetNShowServiceTemplate(DocumentTemplate TempDoc)
        {
            // Runs on the worker thread started by the double-click handler. It saves the template
            // as its name plus .template in the download folder, then opens a document from that
            // file on the UI thread. Errors hide waitBox and are reported in a message box.
            try
            {
                // Check path    
                System.IO.Directory.CreateDirectory(temps_dir);
                // A name that is not a plain file name throws here and is reported by the general
                // catch below.
                if (!IsPlainFileName(TempDoc.Name))
                    throw new InvalidDataException("Template name is not a valid file name.");
                string newTempPath = temps_dir + @"\" + TempDoc.Name + ".template";

                bool want_to_download = true;
                if (System.IO.File.Exists(newTempPath))
                {
                    // Invoke blocks until the user answers, so want_to_download holds the answer
                    // when it is tested below.
                    this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show("Template exists locally. Do you want do download it again.", "Template on disc", System.Windows.MessageBoxButton.YesNo);
                            if (messageBoxResult == System.Windows.MessageBoxResult.Yes)
                            {
                                want_to_download = true;
                            }
                            else if (messageBoxResult == System.Windows.MessageBoxResult.No)
                            {
                                want_to_download = false;
                            }
                        }));

                    // Declining the download reuses the file already on disk.
                    if (!want_to_download)
                    {
                        // Load compressed doc
                        DocumentTemplate TempDocZip = LoadSingleDocTemplate(newTempPath);
                        // Prepare to create local doc
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            
                            //  Take local doc and ignore download
                            createFromTemplate(TempDocZip);

                            waitBox.Visibility = Visibility.Collapsed;
                        }));
                        return;
                    }
                }

                // DownloadFile overwrites the existing file when the user chose to download again.
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(TempDoc.RemoteURI, newTempPath);
                }
                TempDoc.TemplateFilePath = newTempPath;


                // Check if file loaded and callback
                if (System.IO.File.Exists(newTempPath))
                {
                    // Load compressed doc
                    DocumentTemplate TempDocZip = LoadSingleDocTemplate(newTempPath);

                    // Prepare to create local doc
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        createFromTemplate(TempDocZip);

                        waitBox.Visibility = Visibility.Collapsed;
                    }));
                }
               
            }
            catch (System.Net.WebException we)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        waitBox.Visibility = Visibility.Collapsed;
                        MessageBox.Show("An error occurred while getting remote template.", "Web exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
            }
            catch (System.TimeoutException te)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        waitBox.Visibility = Visibility.Collapsed;
                        MessageBox.Show("An error occurred while getting remote template.", "Timeout exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
            }
            catch (Exception e)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                        {
                            waitBox.Visibility = Visibility.Collapsed;
                            MessageBox.Show("Some error occurred while getting remote template.", "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
            }
        }



    }







}
