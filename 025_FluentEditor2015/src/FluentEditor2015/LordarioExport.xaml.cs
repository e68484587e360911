using Lordario.Client;
using Lordario.LogManagement;
using Lordario.UserManagement;
using System;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FluentEditor2015
{
    /// <summary>
    /// Dialog window that handles the LordarioExport interop interface.
    /// </summary>
    public partial class LordarioExport : Window
    {
        /// <summary>
        /// The client that was created when the connection succeeded. This is 
        /// the client that the lordario interface will use while connected to lordario.
        /// </summary>
        ILordarioClient client;
        /// <summary>
        /// Gets the Lordario Client.
        /// </summary>
        public ILordarioClient LordarioClient
        {
            get { return client; }
        }

        string default_keyspace;        
        /// <summary>
        /// Gets the keyspace named used for saving knowledge into Lordario.
        /// </summary>
        public string Default_keyspace
        {
            get { return default_keyspace; }
        }

        /// <summary>
        /// Indicates whether the keyspace db should be replaced with whathever is in the current editor.
        /// </summary>
        public bool Overwrite_db_content { get; set; }

        /// <summary>
        /// Indicates whether the connection parameter is derived from a cassandra endpoint.
        /// </summary>
        bool Use_cassandra_endpoint { get; set; }
        /// <summary>
        /// Indicates whether the connection parameter is derived from a service endpoint.
        /// </summary>
        bool Use_service_endpoint { get; set; }
        /// <summary>
        /// Indicates whether the connection is valid.
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary>
        /// Default constructor for the Lordario Export.
        /// </summary>
        public LordarioExport()
        {
            InitializeComponent();
            // Setting this fires radio_service_endpoint_Checked, so the service endpoint mode is
            // the default.
            radio_service_endpoint.IsChecked = true;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            txtKeyspace.Focus();
            txtKeyspace.SelectAll();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// All set to default when Ok is clicked.
        /// Sets the default conditions in which the dialog can be closed.
        /// If any of these conditions are not met, the dialog remains open.
        /// </summary>
        /// <param name="sender">Object that triggered this event.</param>
        /// <param name="e">Events arguments as supplied by the .NET MVVM Architecture</param>
        private void checkButton_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            IsChecked = false;
            try
            {
                // Only an empty name is rejected; a name made of whitespace is accepted as the
                // database name.
                if (txtKeyspace.Text != null && txtKeyspace.Text != "")
                    default_keyspace = txtKeyspace.Text;
                else
                    throw new Exception("Please give a database name with at least one character.");

                if (Use_service_endpoint)
                {
                    if (string.IsNullOrEmpty(txtServiceEndpoint.Text) || string.IsNullOrWhiteSpace(txtServiceEndpoint.Text))
                        //Which is like saying default service endpoint doesn't exist.
                        throw new Exception("Please give a service endpoint.");

                    BasicHttpBinding binding = new BasicHttpBinding();
                    EndpointAddress endpoint = new EndpointAddress(txtServiceEndpoint.Text);

                    ChannelFactory<ILordarioClient> _ChannelFactoryContentProvider = new ChannelFactory<ILordarioClient>(binding, endpoint);
                    // CreateChannel does not contact the server; GetDatabases is the first real
                    // call, so an unreachable or malformed endpoint fails there and IsChecked
                    // stays false.
                    client = _ChannelFactoryContentProvider.CreateChannel();

                    client.GetDatabases();
                    MessageBox.Show(this, "Found Lordario Service @" + txtServiceEndpoint.Text, "Check result");
                    IsChecked = true;
                    Cursor = Cursors.Arrow;
                }
                else if (Use_cassandra_endpoint)
                {
                    if (string.IsNullOrEmpty(txtCassandraEndpoint.Text) || string.IsNullOrWhiteSpace(txtCassandraEndpoint.Text))
                    {
                        //Which is like saying default cassandra endpoint doesn't exist.
                        throw new Exception("Please give an lordario server endpoint.");
                    }
                    client = new LordarioClient(txtCassandraEndpoint.Text.Replace(@"http://", ""), (ILogManager)null, (IUserManager)null);
                    MessageBox.Show(this, "Found Lordario Server @" + txtCassandraEndpoint.Text, "Check result");
                    IsChecked = true;
                    Cursor = Cursors.Arrow;
                }

            }
            catch (Exception ex)
            {
                
                string msg;
                //Display a more appropriate message to the user.
                if (ex.InnerException is CassandraConnectionException)
                {
                    msg = "There is no Lordario Server waiting on the endpoint given.";
                }
                else if (ex.InnerException is UriFormatException)
                {
                    msg = "The URI " + txtServiceEndpoint.Text + " of the Lordario Service is malformed.";
                }
                else if (ex.InnerException is EndpointNotFoundException)
                {
                    msg = "The Lordario Service Endpoint was not present at " + txtServiceEndpoint.Text;
                }
                else
                {
                    msg = ex.Message;
                }
                MessageBoxButton button = MessageBoxButton.OK;
                MessageBoxImage image = MessageBoxImage.Error;
                MessageBox.Show(this, msg, "Error", button, image);
                IsChecked = false;
                Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Updates the DialogResult and/or calls checkButton_Click.
        /// </summary>
        /// <param name="sender">Object that triggered this event.</param>
        /// <param name="e">Events arguments as supplied by the .NET MVVM Architecture</param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // OK runs the check first if it has not passed yet; the dialog closes only when the
            // connection check succeeds.
            if (!IsChecked)
                checkButton_Click(sender, e);

            // A failed check keeps the dialog open, since the error has already been shown.
            if (IsChecked)
            {
                DialogResult = true;
                Close();      
            }
            
        }
        /// <summary>
        /// Updating on cancel button clicked.
        /// </summary>
        /// <param name="sender">Object that triggered this event.</param>
        /// <param name="e">Events arguments as supplied by the .NET MVVM Architecture</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Runs a help dialog about manula invocation of connections of Lordario if the connection didnt work.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow.ShowHelp(HelpWindow.HelpTopic.ExportingToLordario);
        }
        
        /// <summary>
        /// Updates the selection on keyspace when it is clicked
        /// </summary>
        /// <param name="sender">The object that triggered the GotFocus event.</param>
        /// <param name="e">Contains state information and event data associated with a routed event.</param>
        private void txtKeyspace_GotFocus(object sender, RoutedEventArgs e)
        {
            // When focusing the text box select all
            if (txtKeyspace.Text.EndsWith(@"//"))
                txtKeyspace.SelectAll();
        }

        private void txtKeyspace_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The grey hint sits under a transparent text box and shows only while the box is
            // empty.
            keyspacehint.Visibility = (txtKeyspace.Text.Length == 0 ? Visibility.Visible : Visibility.Hidden);
            IsChecked = false;
        }
        private void txtCassandraEndpoint_GotFocus(object sender, RoutedEventArgs e)
        {
            // When focusing the text box select all
            if (txtCassandraEndpoint.Text.EndsWith(@"//"))
                txtCassandraEndpoint.SelectAll();
        }

        private void txtCassandraEndpoint_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtCassandraEndpointhint.Visibility = (txtCassandraEndpoint.Text.Length == 0 ? Visibility.Visible : Visibility.Hidden);
            IsChecked = false;
        }
        private void txtPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtPortHint.Visibility = (txtPort.Text.Length == 0 ? Visibility.Visible : Visibility.Hidden);
        }
        private void txtPort_GotFocus(object sender, RoutedEventArgs e)
        {
            // When focusing the text box select all
            if (txtPort.Text.EndsWith(@"//"))
                txtPort.SelectAll();
        }
        private void txtServiceEndpoint_TextChanged(object sender, TextChangedEventArgs e)
        {
            txtServiceEndpointhint.Visibility = (txtServiceEndpoint.Text.Length == 0 ? Visibility.Visible : Visibility.Hidden);
            IsChecked = false;
        }

        private void txtServiceEndpoint_GotFocus(object sender, RoutedEventArgs e)
        {
            // When focusing the text box select all
            if (txtServiceEndpoint.Text.EndsWith(@"//"))
                txtServiceEndpoint.SelectAll();
        }

        /// <summary>
        /// The two mode flags are always set as opposites, so checkButton_Click takes exactly one
        /// branch.
        /// </summary>
        private void radio_cassandra_endpoint_Checked(object sender, RoutedEventArgs e)
        {
            IsChecked = false;
            Use_cassandra_endpoint = true;
            cassandra_grid.Visibility = Visibility.Visible;
            Use_service_endpoint = false;
            service_grid.Visibility = Visibility.Hidden;
        }

        private void radio_service_endpoint_Checked(object sender, RoutedEventArgs e)
        {
            IsChecked = false;
            Use_cassandra_endpoint = false;
            cassandra_grid.Visibility = Visibility.Hidden;
            Use_service_endpoint = true;
            service_grid.Visibility = Visibility.Visible;
        }

        private void overwrite_db_check_Checked(object sender, RoutedEventArgs e)
        {
            Overwrite_db_content = true;
        }

        private void overwrite_db_check_UnChecked(object sender, RoutedEventArgs e)
        {
            Overwrite_db_content = false;
        }
    }
}
