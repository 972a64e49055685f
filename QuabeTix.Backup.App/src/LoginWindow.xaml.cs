using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Utils;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Log In main window. The first window that appears.
    /// It sets the username and password to BriteVexÂ® Backup Manager
    /// </summary>
    /// 
    public partial class LoginWindow : Window
    {
        IMainWindowViewModel _mainWindowViewModel;

        /// <summary>
        /// Constructor of the window. Reads the registry link, the password
        /// recovery link and the activation code from the configuration
        /// </summary>
        /// 
        public LoginWindow(IMainWindowViewModel mainWindowViewModel)
        {
            InitializeComponent();
            _mainWindowViewModel = mainWindowViewModel;

            string linkRegistry = string.IsNullOrEmpty(SettingsUtil.Configuration["INUBE:LinkRegistry"]) ? SettingsUtil.ConfigurationInstall["INUBE:LinkRegistry"].Trim() : SettingsUtil.Configuration["INUBE:LinkRegistry"].Trim();
            var register = CryptoUtility.DecryptRijndael(linkRegistry, "");
            string linkRecoveryPassword = string.IsNullOrEmpty(SettingsUtil.Configuration["INUBE:LinkRecoveryPassword"]) ? SettingsUtil.ConfigurationInstall["INUBE:LinkRecoveryPassword"].Trim() : SettingsUtil.Configuration["INUBE:LinkRecoveryPassword"].Trim();
            var recovery = CryptoUtility.DecryptRijndael(linkRecoveryPassword, "");
            string codeActivition = string.IsNullOrEmpty(SettingsUtil.Configuration["INUBE:ActivateCode"]) ? SettingsUtil.ConfigurationInstall["INUBE:ActivateCode"].Trim() : SettingsUtil.Configuration["INUBE:ActivateCode"].Trim();
            var ActivateCode = CryptoUtility.DecryptRijndael(codeActivition, "");

            _mainWindowViewModel.register = register;
            _mainWindowViewModel.recovery = recovery;
            _mainWindowViewModel.ActivateCode = ActivateCode;
            this.DataContext = _mainWindowViewModel;
        }

        /// <summary>
        /// Button event handler for closing the window
        /// </summary>
        /// 
        private void RadButton_Click_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Controls the display of the loader
        /// </summary>
        /// 
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            _mainWindowViewModel.LoaderVisibility = showIt;
            _mainWindowViewModel.LoadingMessage = message;
            if (refreshModel)
            {
                this.DataContext = null;
                this.DataContext = _mainWindowViewModel;
            }
        }

        /// <summary>
        /// Makes the login process when the username and password has been typed in.
        /// </summary>
        /// 
        private async Task DoLogin()
        {

        }

        /// <summary>
        /// Button event handler. Makes the login process when the username and password has been typed in.
        /// </summary>
        /// 
        protected async void RadButton_Click_Login(object sender, RoutedEventArgs e)
        {
            await DoLogin();
        }

        /// <summary>
        /// Password Body event handler.
        /// Makes the login process when the username and password has been typed in.
        /// </summary>
        /// 
        protected async void RadPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                await DoLogin();
            }
        }


        /// <summary>
        /// Hyperlink event handler
        /// Redirects to disered url. Used for the BriteVexÂ® Nube home page URL, support page
        /// and link to get the trial version.
        /// </summary>
        /// 
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            this.openLink(sender, e);
        }

        private void Hyperlink_RequestNavigate2(object sender, RequestNavigateEventArgs e)
        {
            this.openLink(sender, e);
        }

        private void Hyperlink_RequestNavigate3(object sender, RequestNavigateEventArgs e)
        {
            this.openLink(sender, e);
        }

        /// <summary>
        /// Open link automatically determines type of URI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openLink(object sender, RequestNavigateEventArgs e)
        {
            var ps = new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            };
            Process.Start(ps);
            e.Handled = true;

        }
    }
}
