/*
 * Presents and applies the editor's options dialog. The dialog covers the CNL language, reasoner,
 * welcome screen, materialization messages, proxy, template folders, the OWLAPI overwrite flag and
 * the Protege plug-in. The constructor copies current values from the owning FluentEditor2Window
 * and from Properties.Settings.Default into the controls. Until Apply is pressed, edits stay in
 * the controls and in a private copy of the template paths. Apply_Button_Click compares each
 * control with the stored value, writes only what differs, and saves once at the end of the proxy
 * section. It then pushes proxy, welcome and message changes to every open editor window. The
 * Protege part runs after that save, and any validation failure returns early and leaves the
 * dialog open.
 */
using FluentEditor2014.UserSupport;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace FluentEditor2014
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// Owning editor window; it supplies the language list, the loaded reasoners and the proxy
        /// accessors, and it receives the reasoner, proxy and Protege changes.
        /// </summary>
        private FluentEditor2Window fluentWind;
        /// <summary>
        /// One dialog instance is shared by the Protege path and template path buttons; each button
        /// sets its own Description before showing it.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1; //folder selection dialog
        /// <summary>
        /// Current language in the same form as the combo entries, e.g. "EN CNL", so Apply can
        /// compare the selection with it directly.
        /// </summary>
        private string curLang;
        /// <summary>
        /// Working copy of the template folders bound to the list box; add and delete change only
        /// this copy until Apply writes it back to the settings.
        /// </summary>
        private ObservableCollection<string> TempTempPaths; //list of paths where to find templates

        /// <summary>
        /// Stored UseSystemProxy value when the dialog opened; Apply compares the checkbox with it
        /// to detect a change.
        /// </summary>
        private bool curSystemProxyValue; // current setting regarding the usage of system proxy
        /// <summary>
        /// Stored proxy user name when the dialog opened; Apply compares the text box with it.
        /// </summary>
        private string curSystemProxyUser; // current proxy username

        /// <summary>
        /// Stored ProxyEnabled value; Apply updates it when the checkbox changes so the rest of the
        /// proxy section sees the new state.
        /// </summary>
        private bool curProxyEnabled; // is proxy enabled?

        /// <summary>
        /// Set only by the Click handler, so it records a real user click and not the value
        /// assigned in the constructor; Apply pushes the flag to all windows only when it is set.
        /// </summary>
        private bool checkBoxMaterializationMessagesClick;
        /// <summary>
        /// Set by the welcome checkbox Click handler; Apply opens or closes welcome windows in all
        /// editors only after such a click.
        /// </summary>
        private bool checkBoxWelcomeClick;

        /// <summary>
        /// Placeholder put in the password box when a user name is stored; while the box still
        /// holds it, Apply treats the password as unchanged and keeps the stored encrypted one.
        /// </summary>
        private const string DUMMY_PASSWORD = "dummyPasswordXYZ";
        
        public OptionsWindow(FluentEditor2Window _fluentWind)
        {
            // InitializeComponent must run first, because every later line reads or writes the
            // named controls.
            InitializeComponent();
            fluentWind = _fluentWind;
            fluentWind.CurrentReasoner.getReasonerDescription(); //trick for materialiser to be loaded.

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ComboBoxCNLDictionaries.ItemsSource = fluentWind.CNLLanguages;
            int i = 0; int index = -1;
            // Builds the comparison key from the tool language, e.g. "en" becomes "EN CNL", then
            // looks up its position in the CNL list; index stays -1 when there is no match, and -1
            // clears the combo selection.
            curLang = fluentWind.tools.currentLang.ToUpper() + " CNL";
            foreach (String s in fluentWind.CNLLanguages)
            {
                if (s.Equals(curLang)) { index = i; break; }
                i++;
            }

            curProxyEnabled = Properties.Settings.Default.ProxyEnabled;
            CheckBoxUseProxy.IsChecked = curProxyEnabled;

            curSystemProxyValue = Properties.Settings.Default.UseSystemProxy;
            CheckBoxUseSystemProxy.IsChecked = curSystemProxyValue;
            txtBoxProxyIP.Text = fluentWind.getProxyIP();
            txtBoxProxyPort.Text = fluentWind.getProxyPort();
            // IP and port are editable only for an explicit proxy, i.e. proxy enabled and system
            // proxy off; the checkbox handlers below keep the same rule later on.
            if (curSystemProxyValue || !curProxyEnabled)//if default is to use system proxy, disable proxy fields
            {
                txtBoxProxyPort.IsEnabled = false;
                txtBoxProxyIP.IsEnabled = false;
            }

            curSystemProxyUser = Properties.Settings.Default.ProxyUser;
            // The stored password is never decrypted into the box; only the placeholder is shown,
            // so the user can see that a password exists.
            if (!String.IsNullOrWhiteSpace(curSystemProxyUser))//if there is a username, show it in the field
            {
                txtBoxProxyUserName.Text = curSystemProxyUser;
                passBoxProxyPass.Password = DUMMY_PASSWORD; //Set some fake pass, so there is something set in the password field
            }

            // With the proxy off, only the enable checkbox remains usable;
            // CheckBoxUseProxy_Checked turns the fields back on.
            if (!curProxyEnabled)//if proxy is disabled, disable all fields except the field to enable proxy
            {
                CheckBoxUseSystemProxy.IsEnabled = false;
                txtBoxProxyUserName.IsEnabled = false;
                passBoxProxyPass.IsEnabled = false;
            }
            
            //initiate cnl dictionary
            ComboBoxCNLDictionaries.SelectedIndex =  index;
            //initiate welcome screen
            CheckBoxWelcome.IsChecked = WelcomeHelpPane.ShowStartupWindow;

            CheckBoxMaterializationMessages.IsChecked = Properties.Settings.Default.ShowMaterializationMessages;
            // The reasoner combo lists the dictionary keys; the current reasoner is then selected
            // by its name, so the name must match its key.
            ComboBoxReasoners.ItemsSource = fluentWind.loadedReasoners.Keys;
            i = 0;
            index = -1;
            foreach (var item in fluentWind.loadedReasoners)
            {
                if (object.ReferenceEquals(item.Value, fluentWind.CurrentReasoner))
                {
                    index = i;
                    break;
                }
                i++;
            }
            string reasoner = fluentWind.CurrentReasoner.getReasonerName();
            ComboBoxReasoners.SelectedItem = reasoner;

            //OWLAPI version
            org.semanticweb.owlapi.util.VersionInfo info = org.semanticweb.owlapi.util.VersionInfo.getVersionInfo();
            // Shows the OWLAPI version reported at runtime, with any "-SNAPSHOT" suffix removed.
            lblOWLAPI.Content = "OWLAPI Version: " + info.getVersion().Replace("-SNAPSHOT", "");

            #region ProtegeOptionView
            // Protege options are read from static members of FluentEditor2Window, so they are
            // shared by all editor windows.
            comboUseProtegePlgin.ItemsSource = ProtegeOptionManager.EnableProtegePlugin;
            comboUseProtegePlgin.SelectedItem = FluentEditor2Window.ProtegePluginEnabled;

            txtProtegePort.Text = FluentEditor2Window.ProtegePortNum.ToString();

            comboNaming.ItemsSource = ProtegeOptionManager.NamingOptions;
            comboNaming.SelectedItem = FluentEditor2Window.ProtegeNamingConvStr;

            txtProtegePath.Text = FluentEditor2Window.ProtegePath;
            folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog
            {
                ShowNewFolderButton = false,
                RootFolder = Environment.SpecialFolder.Desktop
            };
            // Clears any Protege validation message left from an earlier Apply.
            txtError.Text = "";
            #endregion
            #region TemplateView

            TempTempPaths = new ObservableCollection<string>();
            // Copies the settings StringCollection into a plain array and then into the observable
            // list, so list edits do not touch the settings until Apply.
            String[] paths = new List<string>(from string s in Properties.Settings.Default.TemplatesPath select s).ToArray<string>();
            foreach (String s in paths)
                TempTempPaths.Add(s);
            listOfTempPaths.ItemsSource = TempTempPaths;
            #endregion

            #region OWLAPIView
            cbox_OverwriteOWLAPI.IsChecked = Properties.Settings.Default.OWLAPIOverwrite;
            #endregion
        }

        /// <summary>
        /// Lets the caller open the dialog on a given tab; index is the tab's position in
        /// OptionsTab.
        /// </summary>
        public void selectTab(int index)
        {
            OptionsTab.SelectedIndex = index;
        }
        // Returns true if lists are the same, with same number and not att necessary in the same order
        public static bool ScrambledEquals(List<string> savedList, List<string> newList)
        {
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
                    return false;
            }
            // Any count other than zero means a string occurs a different number of times in the
            // two lists; negative counts come from extra copies in newList.
            return cnt.Values.All(c => c == 0);
        }

        private void ReasonerInfo_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the reasoner picked in the combo, which need not be the active one, and
            // casts it to the .NET factory type to read its version and description.
            Drasatro.OwlApi.Net.NetReasonerFactory curReasoner = (Drasatro.OwlApi.Net.NetReasonerFactory)fluentWind.loadedReasoners[ComboBoxReasoners.SelectedValue.ToString()];
            MessageBox.Show(curReasoner.getReasonerName() + " Version:" + curReasoner.getReasonerVersion() + "\r\n" + curReasoner.getReasonerDescription());
        }

        private void Button_Reasoner_Click(object sender, RoutedEventArgs e)
        {
            // Switches between the general and reasoner panels by visibility; both grids stay
            // loaded.
            GridGeneral.Visibility = System.Windows.Visibility.Hidden;
            GridReasoner.Visibility = System.Windows.Visibility.Visible;
        }

        private void Button_General_Click(object sender, RoutedEventArgs e)
        {
            GridReasoner.Visibility = System.Windows.Visibility.Hidden;
            GridGeneral.Visibility = System.Windows.Visibility.Visible;
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing anything; all edits live only in the controls and the path
            // copy.
            DialogResult = false;
            Close();
        }

        private void btnSearchPath_Click(object sender, RoutedEventArgs e)
        {
            txtError.Text = "";
            // Reuses the shared folder dialog for the Protege path; the choice only fills the text
            // box, and Apply validates it.
            folderBrowserDialog1.Description = "Select the Protege directory that you want to use as the default.  ex) C:\\Protege_5.0 ";
            System.Windows.Forms.DialogResult result = folderBrowserDialog1.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                txtProtegePath.Text = folderBrowserDialog1.SelectedPath;
            }
        }
        private void btnBrowsePath_Click(object sender, RoutedEventArgs e)
        {
            txtError.Text = "";
            folderBrowserDialog1.Description = "Select the path where you want to load the templates from.";
            System.Windows.Forms.DialogResult result = folderBrowserDialog1.ShowDialog();
            // Adds the folder only when OK was pressed and the list does not already hold that
            // exact string, so the same path is not listed twice.
            if ((result == System.Windows.Forms.DialogResult.OK) && (!listOfTempPaths.Items.Contains(folderBrowserDialog1.SelectedPath)))
            {
                TempTempPaths.Add(folderBrowserDialog1.SelectedPath);
            }
        }
        private void Apply_Button_Click(object sender, RoutedEventArgs e)
        {
            // Window list taken once at the start and used for the materialization and welcome
            // changes; the proxy step below asks App for the list again.
            List<FluentEditor2Window> allOpenedWindows = App.getAllOpenedFEWindows();

            #region Reasoner Settings View
            // The reasoner is switched only when the selected name differs from the active one.
            // When nothing is selected, the key "HermiT" is used. Existing materialization is
            // deleted because it was produced by the previous reasoner.
            if (!object.Equals(ComboBoxReasoners.SelectedValue, fluentWind.CurrentReasoner.getReasonerName()))
            {
                fluentWind.CurrentReasoner = fluentWind.loadedReasoners[(ComboBoxReasoners.SelectedValue ?? "HermiT").ToString()];

                fluentWind.reasonerControl.DeleteMaterialization();
                MessageBox.Show("Changed reasoner to " + fluentWind.CurrentReasoner.getReasonerName());
            }
            #endregion

            #region Welcome Screen View

            // This setting is saved at once, apart from the isDirty save below, so it persists
            // even if a later check returns early.
            if (CheckBoxMaterializationMessages.IsChecked != Properties.Settings.Default.ShowMaterializationMessages)
            {
                Properties.Settings.Default.ShowMaterializationMessages = (bool)CheckBoxMaterializationMessages.IsChecked;
                Properties.Settings.Default.Save();
            }

            if (checkBoxMaterializationMessagesClick)
            {
                // Only windows open now get the new flag; windows created later read the saved
                // setting.
                foreach (FluentEditor2Window fe in allOpenedWindows)
                {
                    fe.ShowMaterializationMessage = (bool)CheckBoxMaterializationMessages.IsChecked;
                }
            }

            #endregion
            // isDirty gates the single Save call, and needLanguageRestart gates the restart
            // notice.
            bool isDirty = false; // look if something was changed
            bool needLanguageRestart = false; // only CNL and language changs require re- start of the application


            #region Interface Language View
            // A null selection falls back to curLang, which counts as no change.
            String selectedLang = (ComboBoxCNLDictionaries.SelectedItem ?? curLang).ToString();
            {
                if (!selectedLang.Equals(curLang))
                {
                    // Turns a combo entry into a language code. "DE CNL" has "CNL" at index 3;
                    // Remove(3) gives "DE ", then Trim and ToLower give "de". Entries without
                    // "CNL" are only lower-cased.
                    int len = selectedLang.IndexOf("CNL");
                    if (len != -1)
                    {
                        selectedLang = selectedLang.Remove(len).Trim();
                    }
                    Properties.Settings.Default.Language = selectedLang.ToLower();
                    isDirty = true;
                    needLanguageRestart = true;
                }
            }
            #endregion
            #region TemplateView
            // The list box items are the current working copy; the settings collection still holds
            // the saved paths.
            List<string> pathListTemp1 = new List<string>();
            pathListTemp1.AddRange(listOfTempPaths.Items.OfType<string>().ToList());
            List<string> pathListTemp2 = new List<string>();
            pathListTemp2.AddRange(Properties.Settings.Default.TemplatesPath.OfType<string>().ToList());
            
            // The order of the paths does not matter; a real add or remove rewrites the whole
            // settings collection and refreshes the backstage template list.
            if (!ScrambledEquals(pathListTemp1, pathListTemp2))
            {
                Properties.Settings.Default.TemplatesPath.Clear();
                foreach (string s in pathListTemp1)
                    Properties.Settings.Default.TemplatesPath.Add(s);
                FluentEditor2014.Backstage.BackstageNewControl.RefreshDocumentTemplates();
                isDirty = true;
            }
            
            #endregion
            #region Welcome screen toggling
            // A null (indeterminate) welcome checkbox leaves both the setting and the open windows
            // untouched.
            if (CheckBoxWelcome.IsChecked != null)
            {
                if ((bool) CheckBoxWelcome.IsChecked != WelcomeHelpPane.ShowStartupWindow)
                {
                    WelcomeHelpPane.ShowStartupWindow = (bool) CheckBoxWelcome.IsChecked;
                }

                if (checkBoxWelcomeClick)
                {
                    // Unchecking closes the welcome window of every open editor, but only when
                    // this window currently has one; checking recreates it in every editor.
                    if (!(bool) CheckBoxWelcome.IsChecked && CheckBoxWelcome.IsChecked != null &&
                        fluentWind.getWelcomeWindow() != null)
                    {
                        //close welcome window in all opened FE2 windows
                        foreach (FluentEditor2Window fe in allOpenedWindows)
                        {
                            if (fe.getWelcomeWindow() != null)
                                fe.getWelcomeWindow().Close();
                        }
                    }
                    else if ((bool) CheckBoxWelcome.IsChecked)
                    {
                        //re-create welcome window in all opened FE2 windows
                        foreach (FluentEditor2Window fe in allOpenedWindows)
                        {
                            fe.createWelcomeWindow();
                        }
                    }
                }
            }
            #endregion
            #region Proxy Settings View
            // proxyEnabledChanged covers enable and system-proxy changes, while proxyChanged
            // covers credential changes; either one triggers the proxy update after saving, and
            // proxyChanged is passed on to both proxy calls.
            bool proxyEnabledChanged = false; // only this and system proxy changs require restart of proxy connection

            bool proxyChanged = false; // some changed are possible that do not require reset of proxy connection

            if (CheckBoxUseProxy.IsChecked != null)
            {
                // curProxyEnabled is updated here so the following block checks the new state;
                // turning the proxy off skips all of the field checks.
                if (CheckBoxUseProxy.IsChecked != curProxyEnabled)
                {
                    Properties.Settings.Default.ProxyEnabled = (Boolean)CheckBoxUseProxy.IsChecked;
                    curProxyEnabled = (Boolean) CheckBoxUseProxy.IsChecked;
                    isDirty = true;
                    proxyEnabledChanged = true;
                }
            }

            if (curProxyEnabled)
            {
                int port;
                // An invalid port or IP address stops Apply before the Save below. Settings
                // assigned earlier in this method then remain changed only in memory, except the
                // materialization flag, which was already saved.
                if (!IsPortValid(txtBoxProxyPort.Text, "Cannot Save Changes", out port))
                    return;
            
                IPAddress ip;
                if (!IPAddress.TryParse(txtBoxProxyIP.Text, out ip))
                {
                    MessageBox.Show(fluentWind, "The IP Address " + txtBoxProxyIP.Text + " is wrong.", "Cannot Save Changes", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (CheckBoxUseSystemProxy.IsChecked != null)
                {
                    if (CheckBoxUseSystemProxy.IsChecked != curSystemProxyValue)
                    {
                        Properties.Settings.Default.UseSystemProxy = (Boolean) CheckBoxUseSystemProxy.IsChecked;
                        isDirty = true;
                        proxyEnabledChanged = true;
                    }

                }

                // Credentials count as changed when the user name differs, or when the password
                // box holds something other than the placeholder whose encrypted form differs from
                // the stored one. A changed user name with the placeholder kept stores the new
                // name and leaves the stored password as it is.
                if (txtBoxProxyUserName.Text != curSystemProxyUser ||
                    (PasswordEncoder.EncryptPassword(passBoxProxyPass.Password) !=
                     Properties.Settings.Default.ProxyPass && passBoxProxyPass.Password != DUMMY_PASSWORD))
                {
                    Properties.Settings.Default.ProxyUser = txtBoxProxyUserName.Text;
                    if (passBoxProxyPass.Password != DUMMY_PASSWORD)
                        Properties.Settings.Default.ProxyPass = PasswordEncoder.EncryptPassword(passBoxProxyPass.Password);
                    isDirty = true;
                    proxyChanged = true;
                }
            
                //If explicit proxy setting are used
                if (!Properties.Settings.Default.UseSystemProxy)
                {
                    //Only save them if something changed
                    if (Properties.Settings.Default.ProxyIP != txtBoxProxyIP.Text ||
                        Properties.Settings.Default.ProxyPort != txtBoxProxyPort.Text)
                    {
                        Properties.Settings.Default.ProxyIP = txtBoxProxyIP.Text;
                        Properties.Settings.Default.ProxyPort = txtBoxProxyPort.Text;
                        isDirty = true;
                    }
                }
            }
            #endregion
            #region OWLAPI View
            // .Value assumes the checkbox is never indeterminate; the comparison above treats null
            // as different from both true and false.
            if (cbox_OverwriteOWLAPI.IsChecked != Properties.Settings.Default.OWLAPIOverwrite)
            {
                Properties.Settings.Default.OWLAPIOverwrite = cbox_OverwriteOWLAPI.IsChecked.Value;
                isDirty = true;
            }
            #endregion
            #region Save changed settings and update proxy if needed
            // One Save covers every change marked dirty above. The global proxy is reset first,
            // then each open window gets setLocalProxy.
            if (isDirty == true)
            {
                Properties.Settings.Default.Save();
                if (proxyEnabledChanged || proxyChanged)
                {
                    fluentWind.setGlobalProxy(proxyChanged);
                    foreach (FluentEditor2Window fe in App.getAllOpenedFEWindows())
                    {
                        fe.setLocalProxy(proxyChanged, null);
                    }
                }
            }
            // A language change only updates the stored code; the notice asks for a restart to
            // apply it.
            if (needLanguageRestart == true)
            {
                MessageBox.Show("Please restart FluentEditor to apply the change of FE Language.", "Changes Saved", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            #endregion

            #region Protege Options View

            // Protege options are handled after the save above, so a failure here returns with the
            // earlier settings already saved and the dialog still open, showing txtError or a
            // message box.
            string portStr, selectedOption, naming, pPath;
            int newPort = -1; //new updated value for port

            Boolean newSettings, newPort_Settings, newPath_Settings;
            newSettings = false; newPort_Settings = false; newPath_Settings = false;

            portStr = txtProtegePort.Text;
            selectedOption = comboUseProtegePlgin.SelectedItem.ToString();
            naming = comboNaming.Text;
            pPath = txtProtegePath.Text;

            // A new path must be an existing directory and must pass
            // ProtegeOptionManager.IsPathValid; otherwise the reason goes to txtError and Apply
            // stops before any Protege setting changes.
            if (!pPath.Equals(FluentEditor2Window.ProtegePath)) //if path was modified
            {
                newPath_Settings = true;
                if (Directory.Exists(pPath))
                {
                    if (ProtegeOptionManager.IsPathValid(pPath))
                    {
                        newPath_Settings = true;
                    }

                    else
                    {
                        txtError.Text = "Not a valid Protege Path. \nPlease enter the correct path.";
                        return;
                    }
                }else
                {
                    txtError.Text = "The given path does not exist or is not valid. \nPlease enter the correct path.";
                    return;
                }


            }
            // Compares the port as text with the stored number, so "08080" counts as a change from
            // 8080 and is then parsed to 8080.
            if (!portStr.Equals(FluentEditor2Window.ProtegePortNum.ToString()))
            {
                newPort_Settings = true;
            }


            // The port is also checked again when the stored one is marked invalid, even if the
            // text did not change. It must parse to a value from 1 to 65535, and IsPortUnused must
            // accept it, or Apply stops.
            if (newPort_Settings || !FluentEditor2Window.CurrentPortIsValid)
            {
                
                if (IsPortValid(portStr, "Cannot Save Changes", out newPort) && ProtegeOptionManager.IsPortUnused(newPort, fluentWind, "Cannot Save Changes", "")) //if the value in port textbox is valid and the port is not registered before
                {
                    newSettings = true;
                }else{

                    return;
                }

                if (newPort_Settings)//if portNum value has been altered
                {
                    if (newSettings)
                    {
                        //Register the new port
                                               
                        if (FluentEditor2Window.ProtegePluginEnabled.Equals("Yes")) //Stop the existent plugin connection with the Primary Port
                        { fluentWind.stopProtegePlugin(); }

                        ProtegeOptionManager.WritePortToRegistry(newPort);
                        FluentEditor2Window.ProtegePortNum = newPort;  //Update the new port number  

                        //The portNum has been changed. Thus the plugin has to restarted by the new port, which is guarenteed by setting this flag.
                        FluentEditor2Window.MustRestartFEProtege = true;

                        MessageBox.Show("Port has been changed. All the current Protege plug-in-related operations will be shut down. \nPlease restart both FluentEditor and Protege to apply the changes for Protege plug-in.", "Changes Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                        
                    }
                }
            }

            if (newPath_Settings)
            {
                if (newPath_Settings) 
                {
                    // The path is stored only after the directory checks above have passed.
                    FluentEditor2Window.ProtegePath = pPath;
                }
            }

            // A changed Yes/No option is stored before startProtegePlugin is called, so that call
            // sees the new value.
            if (!selectedOption.Equals(FluentEditor2Window.ProtegePluginEnabled))
            {
                FluentEditor2Window.ProtegePluginEnabled = selectedOption;
                fluentWind.startProtegePlugin();
            }

            if (!naming.Equals(FluentEditor2Window.ProtegeNamingConvStr))
            {
                FluentEditor2Window.ProtegeNamingConvStr = naming;
            }

            // The dialog closes only when every check above has passed.
            Close();
            #endregion
        }
        /// <summary>
        /// Parses portStr and accepts 1 to 65535, showing a warning with msgTitle otherwise. "0" or
        /// "70000" fail the range check, "8a" or an empty string raise FormatException, and a value
        /// beyond Int32 raises OverflowException. port is -1 only when parsing fails; after a range
        /// failure it keeps the parsed number.
        /// </summary>
        private bool IsPortValid(string portStr, string msgTitle, out int port)
        {

            port = -1;                
            try {
                port = Convert.ToInt32(portStr);
                if (port <1 || port >65535)
                {
                    MessageBox.Show(fluentWind, "Invalid port number. Port number should be in the range between 1 ~ 65535.", msgTitle , MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                    
            }            
            catch (FormatException){
                    MessageBox.Show("The given port is not a sequence of digits.", msgTitle , MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
            }
            catch (OverflowException) {
                    MessageBox.Show("The given port cannot fit in a given range : 1 ~ 65535", msgTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
            }
            
            return true;//if port is valid, return true.
        }

        /// <summary>
        /// Focusing the path box clears the last Protege error message.
        /// </summary>
        private void txtProtegePath_GotFocus(object sender, RoutedEventArgs e)
        {
            txtError.Text = "";
        }

        private void btnDeletePath_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no folder is selected.
            if (listOfTempPaths.SelectedItem == null)
                return;
            string s = listOfTempPaths.SelectedItem.ToString();
            // The default template folder, FluentEditor2014 under the user profile, cannot be
            // removed; the match is an exact string comparison.
            if (s.Equals(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)+ "\\FluentEditor2014"))
            {
                MessageBox.Show("You can not delete standard directory.", "Incorrect", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            if (!string.IsNullOrEmpty(s))
            {
                TempTempPaths.Remove(s);
            }
        }

        /// <summary>
        /// Replaces the stored SPARQL queries with an empty collection after confirmation and
        /// reports how many there were; a null collection counts as zero. Save is not called in
        /// this handler.
        /// </summary>
        private void DeleteSparqlQueries_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(this, "Do you really want to delete all your saved SPARQL queries?", "Delete all SPARQL Queries", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                int numberOfQueries = 0;
                if (Properties.Settings.Default.SparqlQueries != null)
                {
                    numberOfQueries = Properties.Settings.Default.SparqlQueries.Count;
                }
                Properties.Settings.Default.SparqlQueries = new System.Collections.Specialized.StringCollection();
                MessageBox.Show(this, numberOfQueries + " SPARQL queries have been deleted.", "Delete all SPARQL Queries", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// After confirmation, empties the pinned and recent graph and reasoner histories; Save is
        /// not called in this handler.
        /// </summary>
        private void clearQbtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you really want to delete all queries from history?", "Delete all Query History", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                Properties.Settings.Default.PinnedGraph.Clear();
                Properties.Settings.Default.RecentGraph.Clear();
                Properties.Settings.Default.PinnedReasoner.Clear();
                Properties.Settings.Default.RecentReasoner.Clear();
                MessageBox.Show(this, "Your query history has been deleted.", "Delete all Query History", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Turning the proxy on enables the system-proxy option and the credentials, and it enables
        /// IP and port only when the system proxy is explicitly unchecked.
        /// </summary>
        private void CheckBoxUseProxy_Checked(object sender, RoutedEventArgs e)
        {
            CheckBoxUseSystemProxy.IsEnabled = true;
            txtBoxProxyUserName.IsEnabled = true;
            passBoxProxyPass.IsEnabled = true;
            if (CheckBoxUseSystemProxy.IsChecked != null)
            {
                if (!(bool) CheckBoxUseSystemProxy.IsChecked)
                {
                    txtBoxProxyIP.IsEnabled = true;
                    txtBoxProxyPort.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Turning the proxy off disables every proxy field, the same state the constructor sets
        /// for a disabled proxy.
        /// </summary>
        private void CheckBoxUseProxy_Unchecked(object sender, RoutedEventArgs e)
        {
            txtBoxProxyUserName.IsEnabled = false;
            passBoxProxyPass.IsEnabled = false;
            txtBoxProxyIP.IsEnabled = false;
            txtBoxProxyPort.IsEnabled = false;
            CheckBoxUseSystemProxy.IsEnabled = false;
        }

        /// <summary>
        /// IP and port are editable only when the system proxy is not used.
        /// </summary>
        private void CheckBoxUseSystemProxy_Unchecked(object sender, RoutedEventArgs e)
        {
            txtBoxProxyIP.IsEnabled = true;
            txtBoxProxyPort.IsEnabled = true;
        }

        private void CheckBoxUseSystemProxy_Checked(object sender, RoutedEventArgs e)
        {
            txtBoxProxyIP.IsEnabled = false;
            txtBoxProxyPort.IsEnabled = false;
        }

        /// <summary>
        /// Only a user click sets this flag, and it is never reset, so Apply pushes the current
        /// checkbox value after any click.
        /// </summary>
        private void CheckBoxMaterializationMessages_Click(object sender, RoutedEventArgs e)
        {
            checkBoxMaterializationMessagesClick = true;
        }

        /// <summary>
        /// Records that the user clicked the welcome checkbox; Apply uses it to decide whether to
        /// open or close the welcome windows.
        /// </summary>
        private void CheckBoxWelcome_Click(object sender, RoutedEventArgs e)
        {
            checkBoxWelcomeClick = true;
        }

      
    }
}
