using System.Windows.Controls;

namespace ControlLib
{
    /// <summary>
    /// Interaction logic for ServerCredentials.xaml: the authentication choice and the
    /// credentials that a SQL Server connection string is built from.
    /// </summary>
    public partial class ServerCredentials : UserControl
    {
        public ServerCredentials()
        {
            InitializeComponent();
        }

        public string Username => txtUsername.Text;

        public string PasswordCrypt => pwdPassword.Password;

        public bool IsEncryptedData => ckEncrypt.IsChecked == true;

        public bool IsTrustServerCertificate => ckTrustServerCertificate.IsChecked == true;

        // Items: 0 Windows, 1 SQL Server login, 2 and on the Active Directory methods.
        public bool IsWindowsAuthentication => cboAuthentication.SelectedIndex == 0;

        public bool IsActiveDirectoryAuthentication => cboAuthentication.SelectedIndex >= 2;

        /// <summary>
        /// The chosen item's text, which for an Active Directory method is a
        /// System.Data.SqlClient.SqlAuthenticationMethod name.
        /// </summary>
        public string AuthenticationMethod => ((ComboBoxItem)cboAuthentication.SelectedItem).Content.ToString();
    }
}
