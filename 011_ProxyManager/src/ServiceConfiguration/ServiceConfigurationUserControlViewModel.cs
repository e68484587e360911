/*
 * Holds the state behind a dialog that creates or edits one service entry: name, description,
 * port, tracing, database type, certificate-security switches and trusted subject names. DBType
 * and CurrentPage mirror each other: the getter picks one of four page items from DBType, and the
 * setter maps a picked page back to a DBType. IsEdition tells edit mode from new-entry mode. It
 * drives the header text and the text-box background, and it relaxes validation. OnValidateField
 * checks Port and ServiceName, returning an empty string when the field is valid or otherwise the
 * message the helper produced.
 */
using System;
using System.Collections.ObjectModel;
using Privara.Windows.MVVM.Commands;
using Privara.Windows.MVVM.ViewModels;
using System.Windows.Media;
using DevExpress.Xpf.WindowsUI;
using Cake.ConnectionFactory.Enums;
using Core.Extensions;
using ProxyManager.Bll;


namespace ProxyManager.ServiceConfiguration
{
    /// <summary>
    /// Field errors come from the OnValidateField override at the end of the class. Every setter
    /// raises change notifications through the base class's OnPropertyChanged, so bound controls
    /// refresh.
    /// </summary>
    public class ServiceConfigurationUserControlViewModel : ValidatableViewModelBase
    {

        private CommandBase _AcceptComand;
        /// <summary>
        /// The name strings passed to OnPropertyChanged must match the public property names
        /// exactly, or bindings will not refresh. Here the field is spelled differently, but the
        /// value is "AcceptCommand".
        /// </summary>
        private static string AcceptComandPropertyName = "AcceptCommand";
        public CommandBase AcceptCommand
        {
            get { return _AcceptComand; }
            set
            {
                _AcceptComand = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.AcceptComandPropertyName);
            }
        }

        private CommandBase _CancelCommand;
        private static string CancelCommandPropertyName = "CancelCommand";
        public CommandBase CancelCommand
        {
            get { return _CancelCommand; }
            set
            {
                _CancelCommand = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.CancelCommandPropertyName);
            }
        }

        /// <summary>
        /// Starting at OleDbAccess95 means CurrentPage returns AccessOleDBPageViewItem until the
        /// type is changed.
        /// </summary>
        private CAKEDBConnectionType _DBType = CAKEDBConnectionType.OleDbAccess95;
        private static string DBTypePropertyName = "DBType";
        public CAKEDBConnectionType DBType
        {
            get { return _DBType; }
            set
            {
                _DBType = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.DBTypePropertyName);
                // CurrentPage has no field of its own and is computed from DBType, so it is
                // announced here as well. Without this, the view would keep showing the previous
                // page after a type change.
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.CurrentPagePropertyName);
            }
        }

        private static string TextEditBackgroundPropertyName = "TextEditBackground";
        private const string ColorReadOnly = "#FFFFAA";
        /// <summary>
        /// This property is computed and has no backing field, so its change is raised from the
        /// IsEdition setter.
        /// </summary>
        public Brush TextEditBackground
        {
            get
            {
                if (IsEdition)
                {
                    // The brush is parsed from the colour constant on every read, so each read
                    // yields a new brush object.
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorReadOnly));
                }
                else
                {
                    return Brushes.White;
                }
            }
        }


        private string _ServiceName;
        private static string ServiceNamePropertyName = "ServiceName";
        public string ServiceName
        {
            get { return _ServiceName; }
            set
            {
                // The value is stored trimmed, so "  svc " becomes "svc", and validation sees the
                // trimmed name. The null-conditional operator keeps null as null instead of
                // throwing.
                _ServiceName = value?.Trim();
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.ServiceNamePropertyName);
            }
        }

        private string _Description;
        private static string DescriptionPropertyName = "Description";
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.DescriptionPropertyName);
            }
        }

        private int _Port;
        private static string PortPropertyName = "Port";
        public int Port
        {
            get { return _Port; }
            set
            {
                // No range check happens here. Whether the port is usable is decided later in
                // OnValidateField.
                _Port = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.PortPropertyName);
            }
        }

        private bool _enableTraces;

        public bool EnableTraces
        {
            get { return _enableTraces; }
            set
            {
                _enableTraces = value;
                // This uses a literal name rather than a name constant, so it must be kept in step
                // with the property name by hand.
                OnPropertyChanged("EnableTraces");
            }
        }

        private static string CurrentPagePropertyName = "CurrentPage";
        /// <summary>
        /// In the getter's switch, a DBType with no matching case falls to default and yields null,
        /// which leaves no page selected.
        /// </summary>
        public PageViewItem CurrentPage
        {
            get
            {
                PageViewItem currentPageViewItem = null;
                switch (this.DBType)
                {
                    case CAKEDBConnectionType.OleDbAccess95:
                        currentPageViewItem = this.AccessOleDBPageViewItem;
                        break;
                    case CAKEDBConnectionType.SqlServerNative:
                        currentPageViewItem = this.SQLServerNativePageViewItem;
                        break;
                    case CAKEDBConnectionType.MySQL:
                        currentPageViewItem = this.MySQLPageViewItem;
                        break;
                    case CAKEDBConnectionType.OleDbSqlServer:
                        currentPageViewItem = this.SQLServerOleDBPageViewItem;
                        break;
                    default:
                        break;
                }
                return currentPageViewItem;
            }
            set
            {
                // The page the user picks sets DBType, the getter's choice the other way round.
                // Null (no page picked) leaves it.
                if (value != null)
                {
                    // Picking the MySQL page gives MySQL, and the native page gives
                    // SqlServerNative. Every other non-null page gives OleDbAccess95. Assigning
                    // DBType in turn raises CurrentPage, so the view re-reads the getter.
                    this.DBType = value == this.MySQLPageViewItem ? CAKEDBConnectionType.MySQL
                        : value == this.SQLServerNativePageViewItem ? CAKEDBConnectionType.SqlServerNative
                        : CAKEDBConnectionType.OleDbAccess95;
                }
            }
        }

        private int _MyPort;
        private static string MyPortPropertyName = "MyPort";
        /// <summary>
        /// This holds the port to compare Port with in edit mode. When the two are equal,
        /// OnValidateField accepts Port without probing whether it is free.
        /// </summary>
        public int MyPort
        {
            get { return _MyPort; }
            set
            {
                _MyPort = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.MyPortPropertyName);
            }
        }

        private ObservableCollection<PageViewItem> _Pages;
        private static string PagesPropertyName = "Pages";
        public ObservableCollection<PageViewItem> Pages
        {
            get { return _Pages; }
            set
            {
                _Pages = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.PagesPropertyName);
            }
        }

        private PageViewItem _AccessOleDBPageViewItem;

        private static string AccessOleDBPageViewItemPropertyName = "AccessOleDBPageViewItem";
        public PageViewItem AccessOleDBPageViewItem
        {
            get { return _AccessOleDBPageViewItem; }
            set
            {
                _AccessOleDBPageViewItem = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.AccessOleDBPageViewItemPropertyName);
                // The CurrentPage getter may return this item, so replacing the item has to
                // re-announce CurrentPage as well.
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.CurrentPagePropertyName);

            }
        }

        private PageViewItem _SQLServerOleDBPageViewItem;
        private static string SQLServerOleDBPageViewItemPropertyName = "SQLServerOleDBPageViewItem";
        public PageViewItem SQLServerOleDBPageViewItem
        {
            get { return _SQLServerOleDBPageViewItem; }
            set
            {
                _SQLServerOleDBPageViewItem = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.SQLServerOleDBPageViewItemPropertyName);
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.CurrentPagePropertyName);
            }
        }

        private PageViewItem _MySQLPageViewItem;
        private static string MySQLPageViewItemPropertyName = "MySQLPageViewItem";
        public PageViewItem MySQLPageViewItem
        {
            get { return _MySQLPageViewItem; }
            set
            {
                _MySQLPageViewItem = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.MySQLPageViewItemPropertyName);
            }
        }

        private PageViewItem _SQLServerNativePageViewItem;
        private static string SQLServerNativePageViewItemPropertyName = "SQLServerNativePageViewItem";
        public PageViewItem SQLServerNativePageViewItem
        {
            get { return _SQLServerNativePageViewItem; }
            set
            {
                _SQLServerNativePageViewItem = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.SQLServerNativePageViewItemPropertyName);
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.CurrentPagePropertyName);
            }
        }

        private bool _IsEdition;
        private static string IsEditionPropertyName = "IsEdition";
        /// <summary>
        /// IsEdition is set once to choose between creating and editing. TextEditBackground,
        /// TextHeader and both validation rules read it.
        /// </summary>
        public bool IsEdition
        {
            get { return _IsEdition; }
            set
            {
                _IsEdition = value;
                // The two computed properties that depend on IsEdition are raised here, because
                // nothing else would notify their bindings.
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.TextEditBackgroundPropertyName);
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.IsEditionPropertyName);
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.TextHeaderPropertyName);
            }
        }

        private static string TextHeaderPropertyName = "TextHeader";
        public string TextHeader  
        {
            get 
            {
                if (IsEdition) 
                {
                    // Both header texts come from ServiceConfigurationResources, so their wording
                    // lives in the resource file.
                    return ServiceConfigurationResources.Edit;
                }
                else
                {
                    return ServiceConfigurationResources.New;

                }
            }
        }

        #region TestConnection

        #region Properties
        private CommandBase _TestConnectionCommand;
        private static string TestConnectionCommandPropertyName = "TestConnectionCommand";
        public CommandBase TestConnectionCommand
        {
            get { return _TestConnectionCommand; }
            set
            {
                _TestConnectionCommand = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.TestConnectionCommandPropertyName);
            }
        }

        private bool _UseCertificateBasedSecurity;
        /// <summary>
        /// Unlike the other name fields, this one is a public const, so outside code can refer to
        /// it when listening for changes.
        /// </summary>
        public const string UseCertificateBasedSecurityPropertyName = "UseCertificateBasedSecurity";
        public bool UseCertificateBasedSecurity
        {
            get        {return _UseCertificateBasedSecurity;}
            set
            {
                _UseCertificateBasedSecurity = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.UseCertificateBasedSecurityPropertyName);
            }
        }

        private bool _UseTrustedSubjectNames;
        public const string UseTrustedSubjectNamesPropertyName = "UseTrustedSubjectNames";
        public bool UseTrustedSubjectNames
        {
            get { return _UseTrustedSubjectNames; }
            set
            {
                _UseTrustedSubjectNames = value;

                // Both import commands may depend on this flag, so they are told to re-query
                // CanExecute. The null-conditional calls skip commands that have not been assigned
                // yet.
                ImportTrustedSubjectName?.RaiseCanExecuteChanged();
                ImportTrustedSubjectNameFromFile?.RaiseCanExecuteChanged();
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.UseTrustedSubjectNamesPropertyName);
            }
        }

   

        private bool _UseContinuousCertificateBasedSecurityGUI;
        private static string UseContinuousCertificateBasedSecurityGUIPropertyName = "UseContinuousCertificateBasedSecurityGUI";
        public bool UseContinuousCertificateBasedSecurityGUI
        {
            get { return _UseContinuousCertificateBasedSecurityGUI; }
            set
            {
                _UseContinuousCertificateBasedSecurityGUI = value;
                OnPropertyChanged(ServiceConfigurationUserControlViewModel.UseContinuousCertificateBasedSecurityGUIPropertyName);
            }
        }

        private CommandBase _ImportTrustedSubjectName;
        public CommandBase ImportTrustedSubjectName 
        {
            get { return _ImportTrustedSubjectName; }
            set
            {
                _ImportTrustedSubjectName = value;
                OnPropertyChanged("ImportTrustedSubjectName");
            }
        }

        private CommandBase _ImportTrustedSubjectNameFromFile;
        public CommandBase ImportTrustedSubjectNameFromFile
        {
            get { return _ImportTrustedSubjectNameFromFile; }
            set
            {
                _ImportTrustedSubjectNameFromFile = value;
                OnPropertyChanged("ImportTrustedSubjectNameFromFile");
            }
        }

        #endregion

        /// <summary>
        /// This is a public field, not a notifying property. Reassigning it raises nothing, but
        /// adding or removing items still notifies through the ObservableCollection.
        /// </summary>
        public ObservableCollection<string> TrustedNames = new ObservableCollection<string>();

        #endregion

        /// <summary>
        /// The base class calls this per field name. An empty string means valid, and any other
        /// text is shown as the error. Fields other than Port and ServiceName always come back
        /// empty.
        /// </summary>
        protected override string OnValidateField(string fieldName)
        {
            string result = string.Empty;

            // The third argument to string.Compare makes the match case-insensitive, so "port"
            // also selects this rule.
            if (string.Compare(fieldName, PortPropertyName, true) == 0)
            {
                // Because of short-circuit evaluation, an unchanged port in edit mode never
                // reaches IsPortFreeToListen. For example, MyPort 8080 with Port 8080 is accepted
                // at once. Otherwise the extension may write a message into result by ref, and if
                // it returns false, that text falls through to the return at the end.
                if (((this.IsEdition) && (this.MyPort == this.Port)) || (Port.IsPortFreeToListen(ref result)))
                {
                    // A passing check clears anything the helper wrote, so a success never carries
                    // leftover text.
                    result = string.Empty;
                    return result;
                }
            }

            if (string.Compare(fieldName, ServiceNamePropertyName, true) == 0)
            {
                // In edit mode the name is not checked against existing services at all. For a new
                // entry, IsValidAsNewServiceName gets null as its second argument and may leave a
                // message in result when it fails.
                if ((IsEdition) || (ServiceName.IsValidAsNewServiceName(ref result, null)))
                {
                    result = string.Empty;
                }
            }

            // This returns either an empty string or the message left by whichever helper rejected
            // the value.
            return result;
        }


        
    }
}
