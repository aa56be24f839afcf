/*
 * Lets the user pick a SQL Server instance and database, and returns a connection string for them.
 * When the window loads, it puts DefaultServer in the server box and starts server discovery on a
 * worker thread. The server drop-down shows the list that discovery found, or runs discovery
 * itself if no list is loaded yet. Opening the database drop-down queries the typed server's
 * master database for database names, using the shared ServerCredentials settings. OK builds the
 * final string from both boxes, and the caller reads ConnectionString, MakeDefaultConnection and
 * DialogResult once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Discover
{
    /// <summary>
    /// Interaction logic for SetConnectionWindow.xaml
    /// </summary>
    public partial class SetConnectionWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Backing field for DefaultServerVisible; it stays true until a caller sets the property.
		/// </summary>
		private bool _defaultServerVisible = true;

		/// <summary>
		/// Null until discovery first completes, and only RefreshServerList sets it; the drop-down
		/// handler treats null and empty the same and runs discovery again.
		/// </summary>
		public List<string> ServerList { get; private set; } = null;
		/// <summary>
		/// Replaced by a new sorted list each time the database drop-down opens with a server name
		/// present.
		/// </summary>
		public List<string> DatabaseList { get; set; } = null;
		/// <summary>
		/// Set by BtnOK_Click; it is empty when the selection could not be built into a connection
		/// string, and in that case DialogResult is false.
		/// </summary>
		public string ConnectionString { get; set; }
		/// <summary>
		/// True only when OK produced a connection string and the check box was ticked.
		/// </summary>
		public bool MakeDefaultConnection { get; set; } = false;
		public string DefaultServer { get; set; }
		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged.
		/// </summary>
		public bool DefaultServerVisible
		{
			get { return _defaultServerVisible; }
			set
			{
				_defaultServerVisible = value;
				OnPropertyChanged("DefaultServerVisible");
			}
		}

		public SetConnectionWindow()
        {
            InitializeComponent();
            // OK and the database list start disabled; the server TextChanged handler and
            // UpdateButtonStatus turn them on once the boxes have text.
            btnOK.IsEnabled = false;
            cboDatabases.IsEnabled = false;
            // The window is its own binding source, which is why it implements
            // INotifyPropertyChanged.
            DataContext = this;
        }

        private async void AwaitServerList()
        {
           // Runs discovery off the UI thread so the dialog opens without waiting for the server
           // list. A failure leaves the list unloaded, so the drop-down lists again when opened.
           try
           {
               await Task.Run(() => { RefreshServerList(); });
           }
           catch (Exception)
           {
           }
        }
        private void CboServerList_DropDownOpened(object sender, EventArgs e)
        {
            // The wait cursor covers a discovery that runs synchronously on the UI thread when no
            // list is loaded yet.
            Cursor currentCur = Cursor;
            Cursor = Cursors.Wait;
            if (ServerList == null || ServerList.Count == 0)
            {
                RefreshServerList();
            }
            // ItemsSource is set on every open, so a list from background discovery or from
            // Refresh appears here.
            cboServerList.ItemsSource = ServerList;
            Cursor = currentCur;
        }

        private void RefreshServerList()
        {
            var ds = DataSourceFactory.GetDataProvider("");
            // Sorted before it replaces ServerList, which the UI thread may show while the
            // startup discovery still runs.
            var serverList = ds.GetVisibleServerList();
            serverList.Sort();
            ServerList = serverList;
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            Cursor currentCur = Cursor;
            Cursor = Cursors.Wait;
            // Only replaces ServerList; the drop-down shows the new list the next time it opens.
            RefreshServerList();
            Cursor = currentCur;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // BuildConnectionString leaves an empty string on any failure, for example when no
            // database was selected, and that leads to the false result.
            BuildConnectionString();
            if (!String.IsNullOrEmpty(ConnectionString))
            {
                var connStrBuilder = new SqlConnectionStringBuilder(ConnectionString);
                // The returned string has pooling off and an empty application name, in place of
                // the name set while it was built.
                connStrBuilder.Pooling = false;
                connStrBuilder.ApplicationName = "";
                ConnectionString = connStrBuilder.ConnectionString;
                // IsChecked is a nullable bool, so an indeterminate (null) box counts as
                // unchecked.
                MakeDefaultConnection = ckDefaultConnection.IsChecked.HasValue && ckDefaultConnection.IsChecked.Value == true;
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
            // Both paths reach Close, so OK always dismisses the dialog.
            this.Close();
        }

        private void CboDatabases_DropDownOpened(object sender, EventArgs e)
        {
            // With no server name there is nothing to query, so the drop-down opens with its
            // current contents.
            if (cboServerList.Text.Length < 1)
            {
                return;
            }

            Cursor currentCur = Cursor;
            Cursor = Cursors.Wait;

            try
            {
                RefreshDatabaseList();
                // Setting null first makes the combo box drop its old items before it binds the
                // new list.
                cboDatabases.ItemsSource = null;
                cboDatabases.ItemsSource = DatabaseList;
            }
            catch (Exception ex)
            {
                // A connection or query error is shown to the user instead of leaving the event
                // handler; the cursor is restored in finally either way.
                MessageBox.Show(ex.Message, Application.Current.ToString());
            }
            finally
            {
                Cursor = currentCur;
            }
        }

        /// <summary>
        /// Rebuilt on each read from the current server text and ServerCredentials; it matches
        /// BuildConnectionString except for the catalog and the application name.
        /// </summary>
        private string _MasterDbConnectionString
        {
            get
            {
                var connStrBuilder = new SqlConnectionStringBuilder();
                connStrBuilder.InitialCatalog = "Master";
                connStrBuilder.DataSource = cboServerList.Text;
                connStrBuilder.UserID = ServerCredentials.Username;
                connStrBuilder.Password = ServerCredentials.PasswordCrypt;
                connStrBuilder.Pooling = false;
                connStrBuilder.Encrypt = ServerCredentials.IsEncryptedData;
                connStrBuilder.TrustServerCertificate = ServerCredentials.IsTrustServerCertificate;
                connStrBuilder.ApplicationName = this.Title + " Discover Databases";
                // Windows authentication takes precedence over Active Directory; when neither flag
                // is set, only the user ID and password above apply.
                if (ServerCredentials.IsWindowsAuthentication)
                {
                    connStrBuilder.IntegratedSecurity = ServerCredentials.IsWindowsAuthentication;
                }
                else if (ServerCredentials.IsActiveDirectoryAuthentication)
                {
                    SqlAuthenticationMethod authMethod = SqlAuthenticationMethod.NotSpecified;
                    // Parsing ignores case; when the name doesn't match, TryParse leaves
                    // authMethod at its default, NotSpecified.
                    Enum.TryParse<SqlAuthenticationMethod>(ServerCredentials.AuthenticationMethod.ToString(), true, out authMethod);
                    connStrBuilder.Authentication = authMethod;
                }
                return connStrBuilder.ConnectionString;
            }
        }

        private void BuildConnectionString()
        {
            try
            {
                var connStrBuilder = new SqlConnectionStringBuilder();
                // SelectedValue is null when a database name was typed rather than picked, and the
                // resulting exception falls into the catch below.
                connStrBuilder.InitialCatalog = cboDatabases.SelectedValue.ToString();
                connStrBuilder.DataSource = cboServerList.Text;
                connStrBuilder.UserID = ServerCredentials.Username;
                connStrBuilder.Password = ServerCredentials.PasswordCrypt;
                connStrBuilder.Pooling = false;
                connStrBuilder.Encrypt = ServerCredentials.IsEncryptedData;
                connStrBuilder.TrustServerCertificate = ServerCredentials.IsTrustServerCertificate;
                connStrBuilder.ApplicationName = this.Title + " Getting Connection Info";
				if (ServerCredentials.IsWindowsAuthentication)
				{
					connStrBuilder.IntegratedSecurity = ServerCredentials.IsWindowsAuthentication;
				}
				else if (ServerCredentials.IsActiveDirectoryAuthentication)
				{
					SqlAuthenticationMethod authMethod = SqlAuthenticationMethod.NotSpecified;
					Enum.TryParse<SqlAuthenticationMethod>(ServerCredentials.AuthenticationMethod.ToString(), true, out authMethod);
					connStrBuilder.Authentication = authMethod;
                }
                ConnectionString = connStrBuilder.ConnectionString;
            }
            catch (Exception)
            {
                // An empty string tells BtnOK_Click that building failed.
                ConnectionString = "";
            }
        }

        private void RefreshDatabaseList()
        {
            if (DatabaseList == null)
            {
                DatabaseList = new List<string>();
            }
            else
            {
                DatabaseList.Clear();
            }
            // The provider is chosen with the master connection and then queried with it, so the
            // names come from that server's master database.
            var ds = DataSourceFactory.GetDataProvider(_MasterDbConnectionString);
            DatabaseList = ds.GetDatabaseList(_MasterDbConnectionString);
            DatabaseList.Sort();
        }

        private void UpdateButtonStatus()
        {
            // OK needs text in both boxes, and typed text counts as well as a selection.
            if (cboDatabases.Text.Length >= 1 && cboServerList.Text.Length >= 1)
            {
                btnOK.IsEnabled = true;
            }
            else
            {
                btnOK.IsEnabled = false;
            }
        }

        private void cboServerList_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateButtonStatus();
            // Clearing the server box unbinds the database list, so names from an earlier server
            // are not offered.
            if (String.IsNullOrEmpty(cboServerList.Text))
            {
                cboDatabases.ItemsSource = null;
            }
            if (!String.IsNullOrEmpty(cboServerList.Text) && cboServerList.Text.Length >= 1)
            {
                cboDatabases.IsEnabled = true;
            }
            else
            {
                cboDatabases.IsEnabled = false;
            }
        }

        private void cboServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonStatus();
        }

        private void cboDatabases_DropDownClosed(object sender, EventArgs e)
        {
            UpdateButtonStatus();
        }

        public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			// The null check skips raising the event when nothing is subscribed.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The default server is shown at once; AwaitServerList returns at its first await, so
            // loading does not wait for discovery.
            cboServerList.Text = DefaultServer;
            AwaitServerList();
        }
    }
}
