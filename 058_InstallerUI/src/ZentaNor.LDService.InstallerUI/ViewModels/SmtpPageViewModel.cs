/*
 * Holds the SMTP page's bindable settings and converts them to and from the persisted Smtp model.
 * The test-email command and validation both go through CreateSmtpClientAndMessage, which builds a
 * SendEmailService and passes it a dashboard model built from GetSmtpModel. Validation passes an
 * already-cancelled token and counts an OperationCanceledException as success, while any other
 * exception marks the settings invalid. The password is not a bound property: it arrives through
 * the SetPassword command or by decryption in SetSmtpModel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.InstallerUI.Properties;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Dashboard;

namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    public class SmtpPageViewModel : BaseViewModel
    {
        #region Fields

        private string smtpServer;
        /// <summary>
        /// The page starts with port 25 until SetSmtpModel overwrites it.
        /// </summary>
        private int smtpPort = 25;
        private string smtpFrom;
        private string smtpTo;
        private SmtpSecureSocketOptions smtpConnectionSecurity;
        private bool smtpRequiresAuthentication;
        /// <summary>
        /// The page starts with default credentials selected, so a user name and password are
        /// needed only after this is turned off.
        /// </summary>
        private bool smtpUseDefaultCredentials = true;
        private string smtpUserName;
        private bool emailNotificationsEnabled;

        #endregion

        public string SmtpServer
        {
            get => smtpServer;
            set => RaiseAndSetIfChanged(ref smtpServer, value);
        }

        public int SmtpPort
        {
            get => smtpPort;
            set => RaiseAndSetIfChanged(ref smtpPort, value);
        }

        public string SmtpFrom
        {
            get => smtpFrom;
            set => RaiseAndSetIfChanged(ref smtpFrom, value);
        }

        public string SmtpTo
        {
            get => smtpTo;
            set => RaiseAndSetIfChanged(ref smtpTo, value);
        }

        public SmtpSecureSocketOptions SmtpConnectionSecurity
        {
            get => smtpConnectionSecurity;
            set => RaiseAndSetIfChanged(ref smtpConnectionSecurity, value);
        }

        public bool SmtpRequiresAuthentication
        {
            get => smtpRequiresAuthentication;
            set => RaiseAndSetIfChanged(ref smtpRequiresAuthentication, value);
        }

        public bool SmtpUseDefaultCredentials
        {
            get => smtpUseDefaultCredentials;
            set => RaiseAndSetIfChanged(ref smtpUseDefaultCredentials, value);
        }

        public string SmtpUserName
        {
            get => smtpUserName;
            set => RaiseAndSetIfChanged(ref smtpUserName, value);
        }

        /// <summary>
        /// The setter raises no change notification and is reached only from the SetPassword
        /// command and SetSmtpModel.
        /// </summary>
        public string SmtpPassword { get; private set; }

        public bool EmailNotificationsEnabled
        {
            get => emailNotificationsEnabled;
            set => RaiseAndSetIfChanged(ref emailNotificationsEnabled, value);
        }

        public ICommand SetPassword { get; }

        public ICommand SendTestEmail { get; }

        public SmtpPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
            SendTestEmail = new RelayCommand(_ => OnSendTestEmail());
            // The command parameter is cast directly to string, so a non-string argument throws
            // InvalidCastException.
            SetPassword = new RelayCommand(password => { SmtpPassword = (string)password; });
        }

        private async void OnSendTestEmail()
        {
            // The busy scope stays open until the awaited background send finishes or throws, and
            // it is disposed before the method returns.
            using (UiInteractionService.CreateBusyIndicatorScope(Resources.BusyIndicatorSmtpSendingEmail))
            {
                try
                {
                    // Task.Run moves the send off the UI thread while the busy indicator is shown.
                    await Task.Run(() => { CreateSmtpClientAndMessage(true); });
                    UiInteractionService.ShowMessageBox(Resources.SmtpTestEmailWasSent, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    ShowAndLogError(ex, Resources.SmtpTestEmailWasFailed);
                }
            }
        }

        protected override bool ValidateViewmodel()
        {
            // When notifications are off, the SMTP fields are not checked at all.
            if (!EmailNotificationsEnabled)
            {
                return true;
            }

            try
            {
                CreateSmtpClientAndMessage(false);
                return true;
            }
            catch (OperationCanceledException)
            {
                return true; // cancellation is a valid scenario and not an error
            }
            catch (Exception ex)
            {
                ShowAndLogError(ex, Resources.SmtpSettingsNotValid);
            }

            return false;
        }

        private void CreateSmtpClientAndMessage(bool doSend)
        {
            // For doSend false the token is created already cancelled, which is the case
            // ValidateViewmodel catches as OperationCanceledException.
            var cancellationToken = doSend ? CancellationToken.None : new CancellationToken(true);
            var emailsService = new SendEmailService(new Persistence.ServiceSettingsManager(), new Dashboard.Services.EmailsRenderer());
            var model = ModelsExtensions.ToDashboardModel(GetSmtpModel());
            // The plain password is set after conversion because GetSmtpModel leaves Password null
            // and stores only an encrypted copy. It is set here even when authentication is off.
            model.Password = SmtpPassword;
            emailsService.SendTestEmail(model, cancellationToken);
        }

        public Smtp GetSmtpModel()
        {
            // Credentials start cleared and are filled only by the checks below. For example, with
            // RequiresAuthentication false the saved UseDefaultCredentials is false whatever the
            // page shows. With RequiresAuthentication true and UseDefaultCredentials false, the
            // user name and the encrypted password are kept.
            var smtpModel = new Smtp
            {
                Server = SmtpServer,
                Port = SmtpPort,
                ConnectionSecurity = SmtpConnectionSecurity,
                RequiresAuthentication = SmtpRequiresAuthentication,
                UseDefaultCredentials = false,
                UserName = null,
                Password = null,
                From = SmtpFrom,
                To = SmtpTo
            };

            if (SmtpRequiresAuthentication)
            {
                smtpModel.UseDefaultCredentials = SmtpUseDefaultCredentials;

                if (!SmtpUseDefaultCredentials)
                {
                    smtpModel.UserName = SmtpUserName;
                    // The encryptor comes from the shared Model, so SetSmtpModel decrypts with the
                    // same instance.
                    smtpModel.PasswordEncrypted = Model.Encryptor.Encrypt(SmtpPassword);
                }
            }

            return smtpModel;
        }

        public void SetSmtpModel(Smtp smtpModel)
        {
            SmtpServer = smtpModel.Server;
            SmtpPort = smtpModel.Port;
            SmtpConnectionSecurity = smtpModel.ConnectionSecurity;
            SmtpRequiresAuthentication = smtpModel.RequiresAuthentication;
            SmtpUseDefaultCredentials = smtpModel.UseDefaultCredentials;
            SmtpUserName = smtpModel.UserName;
            SmtpFrom = smtpModel.From;
            SmtpTo = smtpModel.To;

            // If decryption fails, the exception is only logged and SmtpPassword keeps its
            // previous value, which is null on a freshly created page.
            try
            {
                SmtpPassword = Model.Encryptor.Decrypt(smtpModel.PasswordEncrypted);
            }
            catch (Exception ex)
            {
                LogVerbose($"Unable to decrypt SMTP password {ex}");
            }
        }
    }
}
