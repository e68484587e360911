// Stand-in for the maker's Cake.ConnectionFactory connection editors: WPF user controls with
// fields for server, database, user and password (and Windows authentication where the type has
// it), and the button panel's connection test. Only the members ProxyManager (011) uses.
using System.Windows;
using System.Windows.Controls;
using Cake.ConnectionFactory.Enums;

namespace Cake.ConnectionFactory
{
    public delegate void TestConnectionParametersHandler(ref CAKEDBConnectionType type, ref string server, ref string dbName, ref string userName, ref string plainPassword, ref bool useWindowsAuthentication, ref bool isknowledgeMANAGER, ref string securityInformation, ref bool isForScalabilityPlatform);

    public abstract class ConnectionUserControlBase : UserControl
    {
        private readonly TextBox _server = new TextBox();
        private readonly TextBox _dbName = new TextBox();
        private readonly TextBox _userName = new TextBox();
        private readonly PasswordBox _password = new PasswordBox();
        private readonly CheckBox _windowsAuthentication = new CheckBox { Content = "Windows authentication" };
        private readonly TextBlock _information = new TextBlock { TextWrapping = TextWrapping.Wrap };

        protected ConnectionUserControlBase(bool hasWindowsAuthentication)
        {
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = "Server" });
            panel.Children.Add(_server);
            panel.Children.Add(new TextBlock { Text = "Database" });
            panel.Children.Add(_dbName);
            if (hasWindowsAuthentication)
            {
                panel.Children.Add(_windowsAuthentication);
                _windowsAuthentication.Checked += (s, e) => UpdateCredentials();
                _windowsAuthentication.Unchecked += (s, e) => UpdateCredentials();
            }
            panel.Children.Add(new TextBlock { Text = "User" });
            panel.Children.Add(_userName);
            panel.Children.Add(new TextBlock { Text = "Password" });
            panel.Children.Add(_password);
            panel.Children.Add(_information);
            Content = panel;
        }

        public abstract CAKEDBConnectionType DbType { get; }

        public string Server => _server.Text;

        public string DbName => _dbName.Text;

        public string UserName => _userName.Text;

        public string PlainPassword => _password.Password;

        public bool UseWindowsAuthentication => _windowsAuthentication.IsChecked == true;

        public string SecurityInformation { get; private set; }

        public bool IsKnowledgeMANAGER { get; private set; }

        public bool IsForScalabilityPlatform { get; private set; }

        /// <summary>Server and database given, and a user unless Windows authentication signs in.</summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Server) && !string.IsNullOrWhiteSpace(DbName)
            && (UseWindowsAuthentication || !string.IsNullOrWhiteSpace(UserName));

        protected void Fill(string server, string dbName, string userName, string password, bool useWindowsAuthentication, bool isknowledgeMANAGER, bool isForScalabilityPlatform, string securityInformation, string information, bool isReadOnly)
        {
            _server.Text = server ?? string.Empty;
            _dbName.Text = dbName ?? string.Empty;
            _userName.Text = userName ?? string.Empty;
            _password.Password = password ?? string.Empty;
            _windowsAuthentication.IsChecked = useWindowsAuthentication;
            IsKnowledgeMANAGER = isknowledgeMANAGER;
            IsForScalabilityPlatform = isForScalabilityPlatform;
            SecurityInformation = securityInformation;
            _information.Text = information ?? string.Empty;
            IsEnabled = !isReadOnly;
            UpdateCredentials();
        }

        private void UpdateCredentials()
        {
            _userName.IsEnabled = _password.IsEnabled = !UseWindowsAuthentication;
        }
    }

    /// <summary>An Access database (or another OLE DB type given at Init) by file.</summary>
    public class OleDBConnectionUserControl : ConnectionUserControlBase
    {
        private CAKEDBConnectionType _dbType = CAKEDBConnectionType.Access;

        public OleDBConnectionUserControl()
            : base(true)
        {
        }

        public override CAKEDBConnectionType DbType => _dbType;

        public void Init(CAKEDBConnectionType dbType, string server, string dbName, string userName, string password, bool useDatabaseAuthentication, bool useWindowsAuthentication, bool isknowledgeMANAGER, bool isForScalabilityPlatform, string securityInformation, bool isReadOnly)
        {
            _dbType = dbType;
            Fill(server, dbName, userName, password, useWindowsAuthentication && !useDatabaseAuthentication, isknowledgeMANAGER, isForScalabilityPlatform, securityInformation, null, isReadOnly);
        }
    }

    public class SqlServerNativeConnectionUserControl : ConnectionUserControlBase
    {
        public SqlServerNativeConnectionUserControl()
            : base(true)
        {
        }

        public override CAKEDBConnectionType DbType => CAKEDBConnectionType.SQLServerNative;

        public void Init(string server, string dbName, string userName, string password, bool useDatabaseAuthentication, bool useWindowsAuthentication, bool isknowledgeMANAGER, bool isForScalabilityPlatform, string securityInformation, string windowsAuthenticationInformation, bool isReadOnly)
        {
            Fill(server, dbName, userName, password, useWindowsAuthentication && !useDatabaseAuthentication, isknowledgeMANAGER, isForScalabilityPlatform, securityInformation, windowsAuthenticationInformation, isReadOnly);
        }
    }

    public class MySQLConnectionUserControl : ConnectionUserControlBase
    {
        public MySQLConnectionUserControl()
            : base(false)
        {
        }

        public override CAKEDBConnectionType DbType => CAKEDBConnectionType.MySQL;

        public void Init(string server, string dbName, string userName, string password, bool useDatabaseAuthentication, bool isknowledgeMANAGER, bool isForScalabilityPlatform, string securityInformation, bool isReadOnly)
        {
            Fill(server, dbName, userName, password, !useDatabaseAuthentication, isknowledgeMANAGER, isForScalabilityPlatform, securityInformation, null, isReadOnly);
        }
    }

    public class ConnectionButtonPanelUserControl : UserControl
    {
        /// <summary>Asks getParameters for the connection to test and opens it; errorMessage gets the reason of a failure.</summary>
        public static void TestConnection(TestConnectionParametersHandler getParameters, ref bool success, ref string errorMessage)
        {
            CAKEDBConnectionType type = CAKEDBConnectionType.Access;
            string server = null, dbName = null, userName = null, plainPassword = null, securityInformation = null;
            bool useWindowsAuthentication = false, isknowledgeMANAGER = false, isForScalabilityPlatform = false;
            getParameters(ref type, ref server, ref dbName, ref userName, ref plainPassword, ref useWindowsAuthentication, ref isknowledgeMANAGER, ref securityInformation, ref isForScalabilityPlatform);
            success = ConnectionTester.TestConnection(type, server, dbName, userName, plainPassword, useWindowsAuthentication, securityInformation, ref errorMessage);
        }
    }
}
