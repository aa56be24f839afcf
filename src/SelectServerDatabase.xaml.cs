namespace Discover
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using Microsoft.SqlServer.Management.Smo;
    using DBModel;
    public partial class SelectServerDatabase : Window
    {
        private Dictionary<string, string> _targetDatabaseDictionary;

        private int _progressValue;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes a call when the property event changes
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets target connections.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> TargetConnections { get; set; }

        /// <summary>
        /// Gets target connection string.
        /// </summary>
        private string TargetConnectionString { get; set; }

        /// <summary>
        /// Sets source connection string.
        /// </summary>
        public string SourceConnectionString { private get; set; }

        /// <summary>
        /// Gets source server.
        /// </summary>
        public string SourceServer { get; set; }

        /// <summary>
        /// Gets source database.
        /// </summary>
        private string _sourceDatabase { get; set; }

        /// <summary>
        /// Gets the target server.
        /// </summary>
        public string DefaultServer { get; set; }

        public Dictionary<int, List<int>> SourceSolnCaseId { private get; set; }
        private string _currentServerSelected = "";


        /// <summary>
        /// Initializes a new instance of the <see cref="SelectServerDatabase"/> class.
        /// </summary>
        public SelectServerDatabase()
        {
            InitializeComponent();
            btnPushClose.IsEnabled = false;
        }

        /// <summary>
        /// Updates the button state based of the selection
        /// </summary>
        private void UpdateButtonStatus()
        {
            // Push is enabled only when both a server and a database show text.
            if ((cboTargetDatabase.Text.Length >= 1) && (cboTargetServer.Text.Length >= 1))
            {
                btnPushClose.IsEnabled = true;
            }
            else
            {
                btnPushClose.IsEnabled = false;
            }
        }

        /// <summary>
        /// Event triggered when dropdown opened, remembers the current server and lists the servers to choose from
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void CboTargetServer_DropDownOpened(object sender, EventArgs e)
        {
            if (cboTargetServer.SelectedValue != null)
            {
                // Remembered before the list is reset, so DropDownClosed can tell whether the
                // server changed.
                _currentServerSelected = cboTargetServer.SelectedValue.ToString();
            }

            cboTargetServer.ItemsSource = this.TargetConnections.Keys;
        }

        private void cboTargetDatabase_DropDownClosed(object sender, EventArgs e)
        {
            UpdateButtonStatus();
        }
        /// <summary>
        /// Updates the database list based on the selected server
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The changed event args.
        /// </param>
        private void CboTargetServer_DropDownClosed(object sender, EventArgs e)
        {        
            // A new or missing server clears the database list, which reloads on the next opening.
            if ((cboTargetServer.SelectedValue == null) || (cboTargetServer.SelectedValue.ToString() != _currentServerSelected))
            {
                cboTargetDatabase.ItemsSource = null;
            }

            UpdateButtonStatus();
        }

        /// <summary>
        /// Loads the databases for the selected server.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void CboTargetDatabase_DropDownOpened(object sender, EventArgs e)
        {
            // Requires a server to be selected. The default server set as text at load selects
            // nothing, so nothing is listed until a server is picked.
            if (cboTargetServer.SelectedValue == null)
            {
                return;
            }

            _targetDatabaseDictionary = this.TargetConnections[cboTargetServer.SelectedValue.ToString()];
            if (cboTargetServer.Text == this.SourceServer)
            {
                // This removes the entry from the dictionary held in TargetConnections itself, so
                // the source database stays out of the list on later openings too. The match on
                // the server name is an exact string comparison.
                _targetDatabaseDictionary.Remove(_sourceDatabase);
            }

            cboTargetDatabase.ItemsSource = _targetDatabaseDictionary.Keys;
        }

 

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return _progressValue;
            }

            set
            {
                _progressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Performs the copy operation

        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void BtnPushClose_Click(object sender, RoutedEventArgs e)
        {
            // The button doubles as Close after a push. The "Push" check below keeps a Close click
            // from starting another run.
            if (btnPushClose.Content.ToString() == "Close")
            {
                this.DialogResult = true;
                this.Close();
            }

            if ((_targetDatabaseDictionary != null) && (cboTargetDatabase.SelectedValue != null)
                && (btnPushClose.Content.ToString() == "Push"))
            {
                // The value stored under the database name is that database's connection string.
                TargetConnectionString = _targetDatabaseDictionary[cboTargetDatabase.SelectedValue.ToString()];
               
                // Created on the UI thread, so ProgressChanged and RunWorkerCompleted run on the
                // UI thread and may touch controls.
                var backgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };

                backgroundWorker.DoWork += PushData;
                backgroundWorker.ProgressChanged += WorkerProgressChanged;
                backgroundWorker.RunWorkerCompleted += WorkerRunWorkerCompleted;

                backgroundWorker.RunWorkerAsync();

                // Show progress and status
                pbCaseProgress.Visibility = System.Windows.Visibility.Visible;
                scrPushStatus.Visibility = System.Windows.Visibility.Visible;

                // Locked while the worker runs, so the target cannot change and the push cannot
                // start again.
                cboTargetServer.IsEnabled = false;
                cboTargetDatabase.IsEnabled = false;
                btnPushClose.IsEnabled = false;


               
                tbCaseStatus.Text = String.Format(Discover.Properties.Resources.PushingCasesToDatabase, this.SourceSolnCaseId.Values.Sum(x=>x.Count));

            }
        }

        /// <summary>
        /// when thread done, update the UI to complete the task
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is set only by exceptions that escape PushData, such as a failure to open
            // either connection.
            tbPushStatus.Text = e.Error != null ? e.Error.Message : e.Result.ToString();
            btnPushClose.Content = "Close";
            btnPushClose.IsEnabled = true;
        }

        /// <summary>
        /// During the working thread, update the UI with the progress of this task
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbCaseProgress.Value = e.ProgressPercentage;
            if (e.UserState != null)
            {
                // Shows the step count from _progressValue, not the percentage shown on the bar.
                tbPushStatus.Text = String.Format(Discover.Properties.Resources.UpdatingProgressMsg, _progressValue.ToString(), e.UserState.ToString());

            }
        }

        /// <summary>
        /// The working thread
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void PushData(object sender, DoWorkEventArgs e)
        {
            SqlCopy sqlCopier = new SqlCopy();

            // Step total for the percentage: root tables run once per solution and per-case tables
            // once per case, so 2 solutions with 5 cases, 4 root and 6 per-case tables give
            // 2 * 4 + 5 * 6 = 38 steps.
            int stepCount = SourceSolnCaseId.Count * TableCommand.TableCommandMapRoot.Count + SourceSolnCaseId.Values.Sum(x => x.Count) * TableCommand.TableCommandMap.Count;
            // Writing the field directly skips the ProgressValue setter, so no PropertyChanged is
            // raised.
            _progressValue = 0;
            (sender as BackgroundWorker).ReportProgress(_progressValue);

            using (var srcConn = new SqlConnection(this.SourceConnectionString))
            {
                using (var targetConn = new SqlConnection(TargetConnectionString))
                {
                    string tableName = "";
                    // Both connections are opened once and reused for every table of every
                    // solution and case.
                    srcConn.Open();
                    targetConn.Open();

                    foreach (var kvp in SourceSolnCaseId)
                    {
                        try
                        {
                            
                            foreach (var x in TableCommand.TableCommandMapRoot)
                            {
                                // A failing root table is skipped without a message, so the
                                // remaining root tables and the cases still run.
                                try
                                {
                                    tableName = x.Key;
                                    (sender as BackgroundWorker).ReportProgress((++_progressValue * 100) / stepCount, tableName);
                                    // Root queries take the solution key as {0}.
                                    sqlCopier.TransferData(srcConn, targetConn, tableName, String.Format(x.Value, kvp.Key.ToString()));
                                }
                                catch (Exception)
                                {
                                }
                            }

                            foreach (int caseId in kvp.Value)
                            {
                                foreach (var x in TableCommand.TableCommandMap)
                                {
                                    tableName = x.Key;
                                    (sender as BackgroundWorker).ReportProgress((++_progressValue * 100) / stepCount, tableName);
                                    // Per-case queries take the solution key as {0} and the case
                                    // id as {1}.
                                    sqlCopier.TransferData(srcConn, targetConn, tableName, String.Format(x.Value, kvp.Key, caseId));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any per-case failure ends the whole push. The message goes out
                            // through Result, not Error, so the completed handler shows it as the
                            // outcome.
                            e.Result = "Error copying to " + tableName + ".\n" + ex.Message;
                            return;
                        }

                    }
                    e.Result = Discover.Properties.Resources.PushCompleted;
                    (sender as BackgroundWorker).ReportProgress(100);
                }
            }
        }

        /// <summary>
        /// Initializes the UI based on the selection
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboTargetServer.Text = this.DefaultServer;
            tbCaseStatus.Text = String.Format(Discover.Properties.Resources.NumberCasesSelected,
                this.SourceSolnCaseId.Values.Sum(x => x.Count));
            tbPushStatus.Text = "";

            var connStrBuilder = new SqlConnectionStringBuilder(this.SourceConnectionString);
            // The source database name is taken from Initial Catalog. It is used to hide that
            // database when the target server equals the source server.
            _sourceDatabase = connStrBuilder.InitialCatalog;
        }
    }
}
