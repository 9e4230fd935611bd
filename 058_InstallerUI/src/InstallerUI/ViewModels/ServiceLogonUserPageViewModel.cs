/*
 * Chooses the account the service runs under: either the local system account or a named account
 * with a password. LogonUser and IsLocalSystemUser write through to the shared Model, and
 * ServiceLogonUser reads it back. The password arrives through the SetPassword command and is kept
 * as a SecureString copy. Validation checks the name, the password and the credentials before
 * handing a further copy to the Model. A directory picker fills LogonUser with the down-level
 * logon name of the chosen object.
 */
namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    using System.Security;
    using System.Windows.Input;
    using System.Windows.Forms;

    using Common.Helpers;
    using Helpers;
    using Properties;
    using Tulpep.ActiveDirectoryObjectPicker;

    public class ServiceLogonUserPageViewModel : BaseViewModel
    {
        private string logonUser;
        private SecureString serviceLogonUserPassword;
        public ServiceLogonUserPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
            // A remembered account name is loaded only when the service is not set to run as local
            // system.
            if (!IsLocalSystemUser)
            {
                LogonUser = Model.ServiceLogonUser;
            }

            // The command parameter must be a SecureString. A copy is kept so later changes to the
            // caller's instance do not affect the stored password.
            SetPassword = new RelayCommand(securePassword =>
                                           {
                                               serviceLogonUserPassword = ((SecureString)securePassword).Copy();
                                           });

            SelectServiceLogonUser = new RelayCommand(_ =>
            {
                OnSelectServiceLogonUser();
            });
        }

        /// <summary>
        /// Also raises ServiceLogonUser, because that property reads the model value this setter
        /// writes.
        /// </summary>
        public string LogonUser
        {
            get { return logonUser; }
            set
            {
                if (value != logonUser)
                {
                    logonUser = value;
                    Model.ServiceLogonUser = value;
                    RaisePropertyChanged("LogonUser");
                    RaisePropertyChanged(nameof(ServiceLogonUser));
                }
            }
        }

        public bool IsLocalSystemUser
        {
            get { return Model.IsLocalSystemServiceLogonUser; }
            set
            {
                if (value != Model.IsLocalSystemServiceLogonUser)
                {
                    Model.IsLocalSystemServiceLogonUser = value;

                    // When switching back to a named account, the model gets the name held in
                    // LogonUser again.
                    if(!value)
                    {
                        Model.ServiceLogonUser = LogonUser;
                    }

                    RaisePropertyChanged("IsLocalSystemUser");
                    RaisePropertyChanged(nameof(ServiceLogonUser));
                }
            }
        }

        public string ServiceLogonUser => Model.ServiceLogonUser;

        /// <summary>
        /// The local system account needs no checks. Otherwise the steps run in order: name
        /// present, password present, credentials accepted, then the password stored in the model.
        /// The first failure shows an error and returns false.
        /// </summary>
        protected override bool ValidateViewmodel()
        {
            if (IsLocalSystemUser)
            {
                return true;
            }

            var serviceLogonUser = Model.ServiceLogonUser;
            if (string.IsNullOrEmpty(serviceLogonUser))
            {
                ShowError(Resources.ServiceLogonUserIsEmpty);
                return false;
            }

            var password = Model.SecureStringToString(serviceLogonUserPassword);
            if (string.IsNullOrEmpty(password))
            {
                ShowError(Resources.ServiceLogonCredentialsNotValid);
                return false;
            }

            // Exceptions raised while checking the credentials are only logged verbosely; the user
            // sees the generic credentials error.
            if (!ActiveDirectoryHelper.IsValidCredentials(serviceLogonUser, password, exception =>
                LogVerbose($"Unable to validate credentials {serviceLogonUser}:\n{exception}")))
            {
                ShowError(Resources.ServiceLogonCredentialsNotValid);
                return false;
            }

            try
            {
                // The model gets its own copy of the password. Any exception from storing it is
                // reported as invalid credentials.
                Model.SetServiceUserPassword(serviceLogonUserPassword.Copy());
            }
            catch
            {
                ShowError(Resources.ServiceLogonCredentialsNotValid);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The picker allows users and service accounts from all locations and is configured by the
        /// helper before it is shown.
        /// </summary>
        private void OnSelectServiceLogonUser()
        {
            var dlg = new DirectoryObjectPickerDialog
            {
                AllowedObjectTypes = ObjectTypes.Users | ObjectTypes.ServiceAccounts,
                AllowedLocations = Locations.All
            };
            DirectoryObjectPickerDialogHelper.InitializeDirectoryObjectPickerDialog(dlg);

            // Cancelling or selecting nothing leaves LogonUser unchanged.
            if (dlg.ShowDialog() != DialogResult.OK || dlg.SelectedObject == null)
            {
                return;
            }

            // The first fetched attribute is passed as bytes for translation. On failure, the
            // error names the object by its UPN, or by its name when there is no UPN.
            if (ActiveDirectoryHelper.TryGetDownLevelLogonName(
                dlg.SelectedObject.FetchedAttributes[0] as byte[],
                out var downLevelLogonName,
                exception => LogVerbose(exception.ToString())))
            {
                LogonUser = downLevelLogonName;
            }
            else
            {
                ShowError(Resources.ServiceLogonUserUnableToTranslate, dlg.SelectedObject.Upn ?? dlg.SelectedObject.Name);
            }
        }

        public ICommand SelectServiceLogonUser { get; }
        public ICommand SetPassword { get; }
    }
}
