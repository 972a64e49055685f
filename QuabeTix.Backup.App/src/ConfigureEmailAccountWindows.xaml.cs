/*
 * Edits one email-alert recipient, with the EmailAlert passed in as the window's DataContext. The
 * constructor snapshots its values; an empty email marks a new account, and a non-empty one locks
 * the email field. Saving validates in a fixed order (required, format, at least one weekly
 * summary, a five-account limit, no duplicate on creation), then adds or updates through the
 * repository, marks tracking records as succeeded or failed, and shows a dialog. Closing the
 * success dialog closes the window. OnClosing compares the object with the snapshot to decide
 * whether the refresh flag should be raised for unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para ConfigureEmailAccountWindows.xaml
    /// </summary>    
    public partial class ConfigureEmailAccountWindows : Window
    {
        /// <summary>
        /// Set true after an add, false after an update, and true on close when an existing account
        /// has unsaved changes.
        /// </summary>
        private bool refreshParent = false;
        private EmailAlert _emailAlert;
        private IRepository _backupRepository;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;

        /// <summary>
        /// Snapshot taken in the constructor; an empty Email here means the window is creating an
        /// account.
        /// </summary>
        private EmailAlert _originalData = null;
        /// <summary>
        /// Becomes true only after AddAsync or UpdateAsync returns, and it stops OnClosing from
        /// comparing fields.
        /// </summary>
        private bool _saveRegister = false;

        public ConfigureEmailAccountWindows(EmailAlert emailAlert
            , IRepository backupRepository
            , IMainWindowViewModel mainWindowViewModel
            , ITrackingUtil trackingUtil
            , IToken token)
        {
            InitializeComponent();
            this._emailAlert = emailAlert;
            this._backupRepository = backupRepository;
            this._mainWindowViewModel = mainWindowViewModel;
            this._trackingUtil = trackingUtil;
            this.DataContext = _emailAlert;
            this._token = token;

            // Copies the five fields by value; TS is neither copied nor compared later.
            _originalData = new EmailAlert()
            {
                Email = _emailAlert.Email,
                Name = _emailAlert.Name,
                ID = _emailAlert.ID,
                ResumenSamanalErrores = _emailAlert.ResumenSamanalErrores,
                ResumenSamanalExitos = _emailAlert.ResumenSamanalExitos,
            };

            if (!string.IsNullOrEmpty(_emailAlert.Email))
            {
                dfEmail.IsEnabled = false;
            }
        }

        /// <summary>
        /// Catches exceptions raised outside SaveEmailData's own handler, such as a failure in
        /// GetAllAsync, and shows the generic error. The topmost window is looked up before
        /// awaiting so it can own the dialog.
        /// </summary>
        private async void Save_emailAlertAccount(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                await this.SaveEmailData(this._emailAlert);
            }
            catch (Exception)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    var dialogParameters = new DialogParameters();
                    dialogParameters.Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.";
                    dialogParameters.Theme = new Office2016TouchTheme();
                    dialogParameters.Header = "Error";
                    dialogParameters.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    dialogParameters.Owner = (System.Windows.Controls.ContentControl)(topWindow ?? Application.Current.MainWindow);

                    RadWindow.Alert(dialogParameters);
                }));
            }
        }

        private bool validateEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }

            EmailAddressAttribute emailAddressAttribute = new EmailAddressAttribute();
            if (!emailAddressAttribute.IsValid(email))
            {
                return false;
            }

            bool isValidEmail = Regex.IsMatch(email,
                    @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@" +
                    @"(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
                RegexOptions.IgnoreCase);

            return isValidEmail;
        }

        private async Task SaveEmailData(EmailAlert emailAlert)
        {
            int maxAccounts = 5;
            TimeSpan timer = new TimeSpan();

            // Stamped before validation, so a rejected attempt still changes TS on the object.
            emailAlert.TS = DateTime.Now;

            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // This single list decides the account limit, the duplicate check and the choice
            // between add and update.
            var lEmails = await this._backupRepository.GetAllAsync<EmailAlert>();

            string message = string.Empty;
            bool errorFound = false;
                                    
            // Checks run in order and only the first failure is reported. With five accounts
            // stored, a new address is refused, but editing one of the five is allowed because its
            // address already exists.
            if (string.IsNullOrEmpty(emailAlert.Email))
            {
                message = "La cuenta de correo es requerida.";
                errorFound = true;
            } 
            else if (!validateEmail(emailAlert.Email))
            {
                message = "La cuenta de correo no cuenta con un formato válido.";
                errorFound = true;
            }
            else if (!emailAlert.ResumenSamanalErrores && !emailAlert.ResumenSamanalExitos)
            {
                message = "Debe seleccionar al menos una opción de alerta.";
                errorFound = true;
            }
            else if (!lEmails.Exists(x => x.Email == emailAlert.Email) && lEmails.Count >= maxAccounts)
            {
                message = $"No puede agregar nuevas cuentas de correo, ha llegado al límite de {maxAccounts} cuentas.";
                errorFound = true;
            }
            else if (string.IsNullOrEmpty(this._originalData.Email) && lEmails.Exists(x => x.Email == emailAlert.Email))
            {
                message = "La cuenta de correo " + emailAlert.Email + " ya existe, no puede darla de alta de nuevo.";
                errorFound = true;
            }

            // On any validation error nothing is written, _saveRegister stays false and the window
            // stays open.
            if (errorFound)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {                    
                    var dialogParameters = new DialogParameters();
                    dialogParameters.Content = message;
                    dialogParameters.Theme = new Office2016TouchTheme();
                    dialogParameters.Header = "Error";
                    dialogParameters.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    dialogParameters.Owner = (System.Windows.Controls.ContentControl)(topWindow ?? Application.Current.MainWindow);

                    RadWindow.Alert(dialogParameters);
                }));
                return;
            }

            // The repository methods take lists, so the single alert is wrapped in one.
            List<EmailAlert> eEmails = new List<EmailAlert>() { emailAlert };

            List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();
            string trackingName = "EmailAlert Updating";
            List<TrackingAction> eventProperties = new List<TrackingAction>();
            // Builds one tracking record and one tracking event per alert. Any error while
            // building them is swallowed, so tracking cannot stop the save.
            foreach (var item in eEmails)
            {
                try
                {
                    List<EmailAlert> lItem = new List<EmailAlert>();
                    lItem.Add(item);
                    string name = string.Empty;

                    var nTracking = new TrackingConfiguration()
                    {
                        TS = DateTime.Now,
                        Action = "Save EmailAlert",
                        Detail = "Email: " + item.Email + ", Name: " + item.Name + ", RSExitos: " + item.ResumenSamanalExitos.ToString() + ", RSErrores: " + item.ResumenSamanalErrores.ToString(),
                        ProductName = "Configuración Global",
                        ID = new Guid(),
                        Alias = null,
                        Name = "Configuración Global"
                    };

                    lTrackingUpdates.Add(nTracking);                    

                    var customDimensions = new TrackingAction
                    {
                        Timestamp = nTracking.TS,
                        Action = trackingName,
                        Detail = nTracking.Detail,
                        User = this._token.GetUsername(),
                        UserNameId = _token.GetUserNameId(),
                        CompanyName = nTracking.Name,
                        CompanyProduct = nTracking.ProductName,
                        CompanyAlias = nTracking.Alias
                    };

                    eventProperties.Add(customDimensions);
                }
                catch
                {
                }
            }

            try
            {
                // An address not yet stored is added and raises the refresh flag; an existing one
                // is updated and clears it.
                if (!lEmails.Exists(x => x.Email == emailAlert.Email))
                {
                    await this._backupRepository.AddAsync<EmailAlert>(eEmails);
                    this._saveRegister = true;
                    this.setRefresh(true);
                } else
                {
                    await this._backupRepository.UpdateAsync<EmailAlert>(eEmails);
                    this._saveRegister = true;
                    this.setRefresh(false);
                }

                //tracking
                try
                {  
                    // After a successful write the tracking records are marked "1" and stored, and
                    // each event is sent with Success true. Failures here are swallowed, so the
                    // success dialog still appears.
                    foreach (var item in lTrackingUpdates)
                    {
                        item.Success = "1";
                    }

                    await this._backupRepository.UpdateAsync<TrackingConfiguration>(lTrackingUpdates);

                    foreach (var item in eventProperties)
                    {
                        item.Success = true;
                        this._trackingUtil.TrackEvent(item);
                    }
                } catch
                { }

                string successMessage = "¡Se guardó exitosamente!";
                // The dialog's Closed handler is OnConfirm, so dismissing it closes this window.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = successMessage,
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = (System.Windows.Controls.ContentControl)(topWindow ?? Application.Current.MainWindow),
                        Closed = OnConfirm
                    });
                }));
            }
            catch (Exception)
            {
                //tracking
                try
                {
                    // When the add or update throws, the tracking records are marked "0" with an
                    // error comment before they are stored. The events are sent with Success
                    // false.
                    foreach (var item in lTrackingUpdates)
                    {
                        item.Success = "0";
                        item.Comment = "Ocurrió un error al guardar.";
                    }

                    await this._backupRepository.UpdateAsync<TrackingConfiguration>(lTrackingUpdates);

                    foreach (var item in eventProperties)
                    {
                        item.Success = false;
                        item.Comments = "Ocurrió un error al guardar.";
                        this._trackingUtil.TrackEvent(item);
                    }
                }
                catch
                { }

                // After a failed save only an error dialog is shown, so the user can retry from
                // the same window.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {                   
                    var dialogParameters1 = new DialogParameters();
                    dialogParameters1.Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.";
                    dialogParameters1.Theme = new Office2016TouchTheme();
                    dialogParameters1.Header = "Error";
                    dialogParameters1.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    dialogParameters1.Owner = (System.Windows.Controls.ContentControl)(topWindow ?? Application.Current.MainWindow);

                    RadWindow.Alert(dialogParameters1);
                }));
            }
        }

        private void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            this.Close();
        }

        public bool getRefresh
        {
            get
            {
                return refreshParent;
            }
        }

        public void setRefresh(bool rp)
        {
            this.refreshParent = rp;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {            
            // Only an existing account that was not saved is compared. For example, changing Name
            // and then cancelling sets the refresh flag. The close is not cancelled and the edited
            // values are not restored.
            if (!this._saveRegister && !string.IsNullOrEmpty(this._originalData.Email))
            {
                if (this._emailAlert.Email != this._originalData.Email ||
                    this._emailAlert.Name != this._originalData.Name ||
                    this._emailAlert.ResumenSamanalErrores != this._originalData.ResumenSamanalErrores ||
                    this._emailAlert.ResumenSamanalExitos != this._originalData.ResumenSamanalExitos)
                {
                    this.setRefresh(true);
                }
            }
        }
    }
}
