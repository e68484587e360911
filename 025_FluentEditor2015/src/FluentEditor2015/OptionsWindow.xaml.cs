/*
 * Runs the options dialog. The constructor copies persisted settings and the owning editor's state
 * into the controls, and Apply_Button_Click writes back only values that differ, then closes the
 * window. The proxy-region handlers enable or disable dependent fields, and the two Click handlers
 * set flags that let Apply push the materialization-message and welcome-pane choices to every open
 * editor. Apply handles reasoner, language, template paths, welcome pane, proxy and plugin
 * settings in that order. When a port, IP address or plugin path fails validation it returns early
 * and leaves the dialog open, but changes made before that point, such as a reasoner switch, stay
 * in effect.
 */
using FluentEditor2015.UserSupport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using org.semanticweb.owlapi.reasoner;
using Drasatro.OwlApi.Net;
using org.semanticweb.owlapi.util;
using Fluent;
using System.IO;
using Xceed.Wpf.AvalonDock.Layout;
using System.Xml.Linq;
using System.Windows.Forms;
using Clipboard = System.Windows.Clipboard;
using System.Windows.Documents;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using FluentEditor2015.Backstage;

namespace FluentEditor2015
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>

    public partial class OptionsWindow : System.Windows.Window
    {
        /// <summary>
        /// Owning editor window: source of the language list, loaded reasoners and proxy values,
        /// and the main target when Apply pushes changes.
        /// </summary>
        private FluentEditor2Window fluentWind;
        /// <summary>
        /// One dialog shared by both browse buttons; each handler sets its own Description before
        /// showing it.
        /// </summary>
        private FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Current language in the combo box's format, e.g. currentLang "de" becomes "DE CNL";
        /// Apply compares the selected item with this to detect a language change.
        /// </summary>
        private string curLang;
        /// <summary>
        /// Working copy of the template paths, bound to listOfTempPaths so adds and removes show at
        /// once; it reaches Settings.TemplatesPath only when Apply finds a difference.
        /// </summary>
        private ObservableCollection<string> TempTempPaths;
        /// <summary>
        /// Put into the password box when a proxy user is stored, so the box does not hold the real
        /// password; Apply reads a box still holding this value as "password not changed" and keeps
        /// the stored ProxyPass.
        /// </summary>
        private string DUMMY_PASSWORD = "dummyPasswordXYZ";
        /// <summary>
        /// Values read when the dialog opened; Apply compares the checkboxes with them. Apply also
        /// updates curProxyEnabled when the proxy checkbox changed, so its later validation follows
        /// the new choice.
        /// </summary>
        private bool curSystemProxyValue, curProxyEnabled;

        /// <summary>
        /// Stored proxy user name; Apply compares the user-name box with it to detect a credential
        /// change.
        /// </summary>
        private string curSystemProxyUser;

        /// <summary>
        /// Set only by the Click handlers, so they record that the user actually clicked; setting
        /// IsChecked from code, as the constructor does, raises no Click event.
        /// </summary>
        private bool checkBoxMaterializationMessagesClick, checkBoxWelcomeClick;
        public OptionsWindow(FluentEditor2Window _fluentWind)
        {
            // InitializeComponent must run first because every following line uses controls it
            // creates.
            this.InitializeComponent();
            this.fluentWind = _fluentWind;

            var reasoner = fluentWind.CurrentReasoner.getReasonerDescription();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ComboBoxCNLDictionaries.ItemsSource = fluentWind.CNLLanguages;
            {
                int i = 0;
                int index = -1;
                // Linear search for the current language; Equals is case-sensitive, and if nothing
                // matches, index stays -1 and the combo box shows no selection.
                curLang = fluentWind.tools.currentLang.ToUpper()+" CNL";
                foreach (string lang in fluentWind.CNLLanguages)
                {
                    if (lang.Equals(curLang))
                    {
                        index = i;
                        break;
                    }
                    i++;
                }
                curProxyEnabled = Properties.Settings.Default.ProxyEnabled;
                CheckBoxUseProxy.IsChecked = (curProxyEnabled);
                curSystemProxyValue = Properties.Settings.Default.UseSystemProxy;
                CheckBoxUseSystemProxy.IsChecked = (curSystemProxyValue);
                txtBoxProxyIP.Text = (fluentWind.getProxyIP());
                txtBoxProxyPort.Text = (fluentWind.getProxyPort());
                // Coming after both IsChecked assignments, this settles the enabled state whatever
                // Checked handlers ran during them. IP and port still show their values, but can't
                // be edited while the system proxy is used or the proxy is off.
                if (curSystemProxyValue || (!curProxyEnabled))
                {
                    txtBoxProxyPort.IsEnabled = false;
                    txtBoxProxyIP.IsEnabled = false;
                }
                curSystemProxyUser = Properties.Settings.Default.ProxyUser;
                // The marker password goes in only when a user name is stored, so an empty user
                // name leaves the password box empty.
                if (!string.IsNullOrWhiteSpace(curSystemProxyUser))
                {
                    txtBoxProxyUserName.Text = (curSystemProxyUser);
                    passBoxProxyPass.Password = DUMMY_PASSWORD;
                }
                // With the proxy off, every proxy sub-control is disabled;
                // CheckBoxUseProxy_Checked re-enables them if the user turns the proxy on.
                if (!curProxyEnabled)
                {
                    CheckBoxUseSystemProxy.IsEnabled = false;
                    txtBoxProxyUserName.IsEnabled = false;
                    passBoxProxyPass.IsEnabled = false;
                }
                ComboBoxCNLDictionaries.SelectedIndex = index;

                CheckBoxWelcome.IsChecked = WelcomeHelpPane.ShowStartupWindow;
                CheckBoxMaterializationMessages.IsChecked = Properties.Settings.Default.ShowMaterializationMessages;

                // Reasoners are listed by their dictionary keys.
                ComboBoxReasoners.ItemsSource = fluentWind.loadedReasoners.Keys;
                i = 0;
                int current = -1;

                // search current reasoner in combobox items
                foreach (var r in fluentWind.loadedReasoners)
                {
                    if (r.Value == fluentWind.CurrentReasoner)
                    {
                        current = i;
                        break;
                    }
                    i++;
                }

                string currentReasonerName = fluentWind.CurrentReasoner.getReasonerName();
                // Selection is by the reasoner's name, so it shows only if that name is also one
                // of the loadedReasoners keys.
                ComboBoxReasoners.SelectedItem = currentReasonerName;
                VersionInfo info = VersionInfo.getVersionInfo();
                // A version string ending in "-SNAPSHOT" is shown without that suffix.
                lblOWLAPI.Content = "OWLAPI Version: " + info.getVersion().Replace("-SNAPSHOT", "");
                // Global Protege plugin setting init.
                comboUseProtegePlgin.ItemsSource = ProtegeOptionManager.EnableProtegePlugin;
                comboUseProtegePlgin.SelectedItem = FluentEditor2Window.ProtegePluginEnabled;
                txtProtegePort.Text = FluentEditor2Window.ProtegePortNum + "";

                comboNaming.ItemsSource = ProtegeOptionManager.NamingOptions;
                comboNaming.SelectedItem = FluentEditor2Window.ProtegeNamingConvStr;
                txtProtegePath.Text = FluentEditor2Window.ProtegePath;

                // Root is the Desktop and the new-folder button is hidden, so the user can only
                // pick existing folders.
                folderBrowserDialog1 = new FolderBrowserDialog();
                folderBrowserDialog1.ShowNewFolderButton = false;
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Desktop;
                txtError.Text = "";

                // Copied item by item so edits in the list box leave the persisted collection
                // untouched until Apply.
                TempTempPaths = new ObservableCollection<string>();
                foreach (string temp in Properties.Settings.Default.TemplatesPath.Cast<string>().ToArray())
                {
                    TempTempPaths.Add(temp);
                }
                listOfTempPaths.ItemsSource = TempTempPaths;
                cbox_OverwriteOWLAPI.IsChecked = (Properties.Settings.Default.OWLAPIOverwrite);
            }

        }
        /// <summary>
        /// Zero-based tab index, so a caller can open the dialog on a given page.
        /// </summary>
        public void selectTab(int index)
        {
            OptionsTab.SelectedIndex = index;
        }
        /// <summary>
        /// Multiset comparison ignoring order: each string in savedList is counted, each string in
        /// newList decrements its count, and all counts must end at zero. Example: saved [a, a, b]
        /// and new [b, a, a] give a:2, b:1, then a:0, b:0, so true; new [a, b] leaves a:1, so
        /// false; a string in newList that savedList lacks returns false at once. Two empty lists
        /// give true.
        /// </summary>
        public static bool ScrambledEquals(List<string> savedList, List<string> newList)
        {
            List<string> removedList = new List<string>();
            var cnt = new Dictionary<string, int>();

            foreach (string s in savedList)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]++;
                }
                else
                {
                    cnt.Add(s, 1);
                }
            }
            foreach (string s in newList)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]--;
                }
                else
                {
                    return false;
                }
            }
            return cnt.Values.All(c => c == 0);
        }
        private void ReasonerInfo_Click(object sender, RoutedEventArgs e)
        {
            // The selected combo value is used as the dictionary key for the factory whose name,
            // version and description are shown.
            NetReasonerFactory r = fluentWind.loadedReasoners[ComboBoxReasoners.SelectedValue.ToString()];
            string text = r.getReasonerName() + " Version:" + r.getReasonerVersion() + "\r\n" + r.getReasonerDescription();
            MessageBox.Show(text);
        }

        private void Button_Reasoner_Click(object sender, RoutedEventArgs e)
        {
            // The two grids share space; each button hides the other grid instead of collapsing
            // it.
            GridGeneral.Visibility = Visibility.Hidden;
            GridReasoner.Visibility = Visibility.Visible;
        }
        private void Button_General_Click(object sender, RoutedEventArgs e)
        {
            GridReasoner.Visibility = Visibility.Hidden;
            GridGeneral.Visibility = Visibility.Visible;
        }
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // The caller of ShowDialog receives false, which tells it that nothing was applied.
            this.DialogResult = false;
            this.Close();
        }

        private void btnSearchPath_Click(object sender, RoutedEventArgs e)
        {
            txtError.Text = "";
            // Only fills the text box; the path is checked for existence and validity when Apply
            // runs.
            folderBrowserDialog1.Description = "Select the Protege directory that you want to use as the default.  ex) C:\\Protege_5.0 ";
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtProtegePath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btnBrowsePath_Click(object sender, RoutedEventArgs e)
        {
            txtError.Text = "";
            folderBrowserDialog1.Description = "Select the path where you want to load the templates from.";
            // A cancelled dialog adds nothing, and a path already in the list (exact string match)
            // is not added twice.
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                !listOfTempPaths.Items.Contains(folderBrowserDialog1.SelectedPath))
            {
                TempTempPaths.Add(folderBrowserDialog1.SelectedPath);
            }
        }

        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            // Snapshot of the open editor windows, used below to push the materialization-message
            // and welcome-pane choices.
            var fweditors = App.getAllOpenedFEWindows();
            // This compares the selected value with the current reasoner name by value. When no
            // reasoner is selected, "HermiT" is used as the key. Switching reasoners deletes the
            // current materialization.
            if (!object.Equals(ComboBoxReasoners.SelectedValue, fluentWind.CurrentReasoner.getReasonerName()))
            {
                fluentWind.CurrentReasoner = fluentWind.loadedReasoners[(ComboBoxReasoners.SelectedValue ?? "HermiT").ToString()];
                fluentWind.reasonerControl.DeleteMaterialization();
                MessageBox.Show("Changed reasoner to " + fluentWind.CurrentReasoner.getReasonerName());
            }
            // Compares a nullable checkbox state with the stored bool and saves at once, so this
            // change is kept even if a later validation returns early.
            if (CheckBoxMaterializationMessages.IsChecked != Properties.Settings.Default.ShowMaterializationMessages)
            {
                Properties.Settings.Default.ShowMaterializationMessages = (CheckBoxMaterializationMessages.IsChecked == true);
                Properties.Settings.Default.Save();
            }
            // The flag alone decides this, so clicking the checkbox twice still pushes the
            // unchanged value to every open editor.
            if (checkBoxMaterializationMessagesClick)
            {
                foreach (var f in fweditors)
                {
                    f.ShowMaterializationMessage = (CheckBoxMaterializationMessages.IsChecked == true);
                }
            }
            // savechanges collects whether one Save call is needed at the end of the proxy step;
            // restartChanges triggers the restart notice for a language change.
            bool savechanges = false;
            bool restartChanges = false;
            string selectedLang = ComboBoxCNLDictionaries.SelectedItem.ToString();

            if (!selectedLang.Equals(curLang))
            {
                int x = selectedLang.IndexOf("CNL");
                if (x != -1)
                {
                    // Example: "DE CNL" has "CNL" at index 3, Remove(3) gives "DE ", Trim gives
                    // "DE", and the stored language is "de"; a name without "CNL" is stored
                    // lowercased whole.
                    selectedLang = selectedLang.Remove(x).Trim();
                }
                Properties.Settings.Default.Language = selectedLang.ToLower();
                savechanges = true;
                restartChanges = true;
            }
            List<string> newList = new List<string>();
            newList.AddRange(listOfTempPaths.Items.OfType<string>());
            List<string> svedList = new List<string>();
            svedList.AddRange(Properties.Settings.Default.TemplatesPath.OfType<string>());
            // Order-insensitive, so reordering alone rewrites nothing; when the sets differ, the
            // stored list is replaced wholesale and the backstage templates are refreshed.
            if (!ScrambledEquals(newList, svedList))
            {
                Properties.Settings.Default.TemplatesPath.Clear();
                foreach (string s in newList)
                {
                    Properties.Settings.Default.TemplatesPath.Add(s);
                }
                BackstageNewControl.RefreshDocumentTemplates();
                savechanges = true;
            }
            // An indeterminate (null) checkbox skips all welcome-pane handling.
            if (CheckBoxWelcome.IsChecked != null)
            {
                if (CheckBoxWelcome.IsChecked != WelcomeHelpPane.ShowStartupWindow) //writing to settings only when changed
                {
                    WelcomeHelpPane.ShowStartupWindow = CheckBoxWelcome.IsChecked == true;
                }
                // Existing welcome panes are changed only when the user clicked the checkbox
                // during this dialog session.
                if (checkBoxWelcomeClick)
                {
                    // Welcome panes are closed in every open editor; editors without a welcome
                    // pane are skipped.
                    if (CheckBoxWelcome.IsChecked == false && fluentWind.getWelcomeWindow() != null )
                    {
                        foreach (var f in fweditors)
                        {
                            LayoutContent w;
                            w = f.getWelcomeWindow();
                            if (w != null)
                                w.Close();
                        }
                    }
                    else if (CheckBoxWelcome.IsChecked == true)
                    {
                        foreach (var f in fweditors)
                        {
                            // Runs for every open editor when the box is checked.
                            f.createWelcomeWindow();
                        }
                    }
                }
            }

            // set Proxy
            {
                // resetProxyOn marks a change to the proxy-enabled or system-proxy flag,
                // resetProxyUser a credential change; either makes the proxy be applied again
                // after saving.
                bool resetProxyOn = false;
                bool resetProxyUser = false;
                if (CheckBoxUseProxy.IsChecked != null)
                {
                    // curProxyEnabled is updated here so that turning the proxy off skips all the
                    // validation and storage below.
                    if (CheckBoxUseProxy.IsChecked != curProxyEnabled)
                    {
                        Properties.Settings.Default.ProxyEnabled = CheckBoxUseProxy.IsChecked == true;
                        curProxyEnabled = CheckBoxUseProxy.IsChecked == true;
                        savechanges = true;
                        resetProxyOn = true;
                    }
                }
                if (curProxyEnabled)
                {
                    int checkPort;

                    // The port is validated whenever the proxy is on, even with the system proxy
                    // chosen and the field disabled. Example: an empty port box gives
                    // FormatException in IsPortValid, shows a message and returns.
                    if (!IsPortValid(txtBoxProxyPort.Text, "Cannot Save Changes", out checkPort))
                    {
                        // in this case, keep "Apply changes" window open.
                        // user may change proxy port number.
                        return;
                    }

                    IPAddress checkAddr;
                    // TryParse accepts literal IPv4 or IPv6 addresses only, so a host name such as
                    // "proxy.local" is rejected here.
                    if (!IPAddress.TryParse(txtBoxProxyIP.Text, out checkAddr))
                    {
                        MessageBox.Show(fluentWind, "The IP Address " + txtBoxProxyIP.Text + " is wrong.", "Cannot Save Changes", MessageBoxButton.OK, MessageBoxImage.Hand);
                        // in this case, keep "Apply changes" window open.
                        // user may change proxy address.
                        return;
                    }
                    if (CheckBoxUseSystemProxy.IsChecked != null)
                    {
                        if (CheckBoxUseSystemProxy.IsChecked != curSystemProxyValue)
                        {
                            Properties.Settings.Default.UseSystemProxy = CheckBoxUseSystemProxy.IsChecked == true;
                            savechanges = true;
                            resetProxyOn = true;
                        }
                    }

                    // check Username/password to log in proxy
                    if (txtBoxProxyUserName.Text != curSystemProxyUser ||
                        (PasswordEncoder.EncryptPassword(passBoxProxyPass.Password) != Properties.Settings.Default.ProxyPass &&
                        passBoxProxyPass.Password != DUMMY_PASSWORD))
                    {
                        Properties.Settings.Default.ProxyUser = txtBoxProxyUserName.Text;
                        // When only the user name changed and the box still holds the marker, the
                        // stored password is kept.
                        if (passBoxProxyPass.Password != DUMMY_PASSWORD)
                            Properties.Settings.Default.ProxyPass = PasswordEncoder.EncryptPassword(passBoxProxyPass.Password);
                        savechanges = true;
                        resetProxyUser = true;
                    }

                    // only store address and port when the system proxy is not used
                    if (!(Properties.Settings.Default.UseSystemProxy))
                    {
                        if(Properties.Settings.Default.ProxyIP != txtBoxProxyIP.Text || Properties.Settings.Default.ProxyPort != txtBoxProxyPort.Text)
                        { 
                            Properties.Settings.Default.ProxyIP = txtBoxProxyIP.Text;
                            Properties.Settings.Default.ProxyPort = txtBoxProxyPort.Text;
                            savechanges = true;
                        }
                    }

                }
                // Stored whether or not the proxy is enabled, since it sits outside the
                // curProxyEnabled block.
                if (cbox_OverwriteOWLAPI.IsChecked != (Properties.Settings.Default.OWLAPIOverwrite))
                {
                    Properties.Settings.Default.OWLAPIOverwrite = cbox_OverwriteOWLAPI.IsChecked == true;
                    savechanges = true;
                }
                // One Save covers every change flagged so far. The proxy is then applied to the
                // owner globally and to each open editor locally, passing whether credentials
                // changed.
                if (savechanges)
                {
                    Properties.Settings.Default.Save();
                    if (resetProxyOn | resetProxyUser)
                    {
                        fluentWind.setGlobalProxy(resetProxyUser);
                        foreach (var fweditor in App.getAllOpenedFEWindows())
                        {
                            fweditor.setLocalProxy(resetProxyUser, null);
                        }
                    }
                }
                if (restartChanges)
                {
                    // The language was saved above; this only tells the user it takes effect after
                    // a restart.
                    MessageBox.Show("Please restart FluentEditor to apply the change of FE Language.", "Changes Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            // set Protege Plugin
            {
                // Each pair separates "value differs" from "value passed validation"; a change is
                // stored only when both hold.
                bool resetPortNum = false, portNumChanged = false;
                bool resetProtegePath = false, protegePathChanged = false;

                // 1. Protege Port
                string curProtegePortStr = txtProtegePort.Text;

                // 2. Global Protege plugin
                string curEnableProtege = comboUseProtegePlgin.SelectedItem.ToString();

                // Uses the combo box Text rather than SelectedItem.
                string curNamingConv = comboNaming.Text;

                string curProtegePath = txtProtegePath.Text;

                // Stays 0 unless IsPortValid parses the port text.
                int curProtegePortNum = 0;

                // if the given Protege path is different from the existing one,
                // update the Protege path before the port.

                if (!curProtegePath.Equals(FluentEditor2Window.ProtegePath)) //get from settings
                {
                    resetProtegePath = true;
                    if (!(Directory.Exists(curProtegePath)))
                    {
                        txtError.Text = "The given path does not exist or is not valid. \nPlease enter the correct path.";
                        return;
                    }
                    if (!ProtegeOptionManager.IsPathValid(curProtegePath))
                    {
                        txtError.Text = "Not a valid Protege Path. \nPlease enter the correct path.";
                        return;
                    }
                    protegePathChanged = true;
                }

                // if curProtegePort is different from the existing one,
                if (!curProtegePortStr.Equals(FluentEditor2Window.ProtegePortNum.ToString()))
                {
                    portNumChanged = true;
                }
                // Also re-validates an unchanged port when CurrentPortIsValid is false, so Apply
                // can't finish until a usable port is entered.
                if (portNumChanged || !FluentEditor2Window.CurrentPortIsValid)
                {
                    // Short-circuit: the unused-port check runs only after the text parsed into
                    // the 1-65535 range.
                    if (IsPortValid(curProtegePortStr, "Cannot Save Changes", out curProtegePortNum) &&
                        ProtegeOptionManager.IsPortUnused(curProtegePortNum, fluentWind, "Cannot Save Changes", ""))
                    {
                        resetPortNum = true;
                    }
                    else
                    {
                        // in this case, user still can change the port number.
                        return;
                    }

                    // An unchanged port that merely passed re-validation is not written again. A
                    // changed port stops the plugin if it is enabled, goes to the registry and the
                    // static field, and sets MustRestartFEProtege.
                    if (portNumChanged && resetPortNum)
                    {
                        if (FluentEditor2Window.ProtegePluginEnabled.Equals("Yes"))
                        {
                            fluentWind.stopProtegePlugin();
                        }
                        ProtegeOptionManager.WritePortToRegistry(curProtegePortNum);
                        FluentEditor2Window.ProtegePortNum = curProtegePortNum;
                        FluentEditor2Window.MustRestartFEProtege = true;

                        MessageBox.Show("Port has been changed. All the current Protege plug-in-related operations will be shut down. \nPlease restart both FluentEditor and Protege to apply the changes for Protege plug-in.",
                            "Changes Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }

                if (resetProtegePath && protegePathChanged)
                {
                    FluentEditor2Window.ProtegePath = curProtegePath;
                }

                // startProtegePlugin is called after the new value is stored, whichever value the
                // user chose.
                if (!curEnableProtege.Equals(FluentEditor2Window.ProtegePluginEnabled))
                {
                    FluentEditor2Window.ProtegePluginEnabled = curEnableProtege;
                    fluentWind.startProtegePlugin();
                }

                if (!curNamingConv.Equals(FluentEditor2Window.ProtegeNamingConvStr))
                {
                    FluentEditor2Window.ProtegeNamingConvStr = curNamingConv;
                }
            }
            this.Close();
        }

        // if given port is not a valid port, then display warning message.
        private bool IsPortValid(string portStr, string msgTitle, out int port)
        {
            // Left at -1 if parsing fails. Examples: "70000" parses but fails the range check;
            // "abc" raises FormatException; "99999999999" raises OverflowException. Each case
            // shows a message and returns false.
            port = -1;
            try
            {
                port = Convert.ToInt32(portStr);
                if (port < 1 || port > 65535)
                {
                    // Only this message uses the owner and msgTitle; the two catch branches use a
                    // fixed title and no owner.
                    MessageBox.Show(fluentWind, "Invalid port number. Port number should be in the range between 1 ~ 65535.", msgTitle,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            catch (System.FormatException) // in case of not digital comb.
            {
                MessageBox.Show("The given port is not a sequence of digits.", "Cannot Save Changes", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            catch (OverflowException) // in case of number overflow.
            {
                MessageBox.Show("The given port cannot fit in a given range : 1 ~ 65535", "Cannot Save Changes", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        private void txtProtegePath_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the path error when the user returns to the field to correct it.
            txtError.Text = "";
        }

        private void btnDeletePath_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToString turns no selection (null) into an empty string, which the checks
            // below leave unchanged.
            var temp = Convert.ToString(listOfTempPaths.SelectedItem);


            // The default template folder, "<user profile>\FluentEditor2015", can't be removed;
            // the comparison is exact and case-sensitive.
            if (temp.Equals(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\FluentEditor2015"))
            {
                MessageBox.Show("You can not delete standard directory.", "Incorrect", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (!string.IsNullOrEmpty(temp))
            {
                TempTempPaths.Remove(temp);
            }
        }

        private void DeleteSparqlQueries_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK == MessageBox.Show(this, "Do you really want to delete all your saved SPARQL queries?", "Delete all SPARQL Queries", MessageBoxButton.OKCancel, MessageBoxImage.Question))
            {
                // The count is read before the collection is replaced so the message can report
                // it; a null collection counts as 0.
                int count = 0;
                if (Properties.Settings.Default.SparqlQueries != null)
                {
                    count = Properties.Settings.Default.SparqlQueries.Count;
                }
                Properties.Settings.Default.SparqlQueries = new System.Collections.Specialized.StringCollection();
                MessageBox.Show(this, count + " SPARQL queries have been deleted.", "Delete all SPARQL Queries", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void clearQbtn_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show("Do you really want to delete all queries from history?",
                 "Delete all Query History", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // Clears the pinned and recent entries of both histories in place, each after the
                // single confirmation.
                Properties.Settings.Default.PinnedGraph.Clear();
                Properties.Settings.Default.RecentGraph.Clear();
                Properties.Settings.Default.PinnedReasoner.Clear();
                Properties.Settings.Default.RecentReasoner.Clear();
                MessageBox.Show(this, "Your query history has been deleted.", "Delete all Query History", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        #region Proxy
        /// <summary>
        /// Enables the user, password and system-proxy controls; IP and port are enabled only when
        /// the system-proxy box is explicitly unchecked, not when it is null.
        /// </summary>
        private void CheckBoxUseProxy_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxUseSystemProxy.IsEnabled = true;
            txtBoxProxyUserName.IsEnabled = true;
            passBoxProxyPass.IsEnabled = true;
            if (CheckBoxUseSystemProxy.IsChecked != null)
            {
                if (CheckBoxUseSystemProxy.IsChecked == false)
                {
                    txtBoxProxyIP.IsEnabled = true;
                    txtBoxProxyPort.IsEnabled = true;
                }
            }
        }

        private void CheckBoxUseProxy_Unchecked(object sender, RoutedEventArgs e)
        {
            // Disables every proxy sub-control; their values stay and are shown again when the
            // proxy is re-enabled.
            txtBoxProxyUserName.IsEnabled = false;
            passBoxProxyPass.IsEnabled = false;
            txtBoxProxyIP.IsEnabled = false;
            txtBoxProxyPort.IsEnabled = false;
            CheckBoxUseSystemProxy.IsEnabled = false;
        }

        private void CheckBoxUseSystemProxy_Unchecked(object sender, RoutedEventArgs e)
        {
            // Manual address and port are editable only while the system proxy is not used.
            txtBoxProxyIP.IsEnabled = true;
            txtBoxProxyPort.IsEnabled = true;
        }

        private void CheckBoxUseSystemProxy_Checked(object sender, RoutedEventArgs e)
        {
            // Mirrors the Unchecked handler: the system proxy supplies the address, so the manual
            // fields are locked.
            txtBoxProxyIP.IsEnabled = false;
            txtBoxProxyPort.IsEnabled = false;
        }

        #endregion
        private void CheckBoxMaterializationMessages_Click(object sender, RoutedEventArgs e)
        {
            // Tells Apply to push the materialization-message choice to every open editor.
            checkBoxMaterializationMessagesClick = true;
        }

        private void CheckBoxWelcome_Click(object sender, RoutedEventArgs e)
        {
            // Tells Apply to close or create welcome panes in the open editors.
            checkBoxWelcomeClick = true;
        }
    }

}
