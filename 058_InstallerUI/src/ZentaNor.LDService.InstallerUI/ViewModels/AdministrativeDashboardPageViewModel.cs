/*
 * Lets an installer page edit the access list held in the shared Model. The add command opens a
 * directory picker for users and groups, turns each picked object's first fetched attribute into a
 * down-level logon name and appends it through Model.AddEntryToAcl. The remove command deletes
 * entries from the same collection. Acl returns Model.Acl itself, so changes made here are visible
 * to anything else reading the model. Validate passes only while the list holds at least one
 * entry.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Security;
using ZentaNor.LDService.InstallerUI.Helpers;
using ZentaNor.LDService.InstallerUI.Properties;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using Tulpep.ActiveDirectoryObjectPicker;

namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    public class AdministrativeDashboardPageViewModel : BaseViewModel
    {
        #region Properties

        public ICommand AddAclUsersAndGroups { get; }

        public ICommand RemoveAclUsersAndGroups { get; }

        public ObservableCollection<ServiceUser> Acl => Model.Acl;

        #endregion

        #region Constructors

        public AdministrativeDashboardPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
            AddAclUsersAndGroups = new RelayCommand(_ => OnAddAclUsersAndGroups());
            // The can-execute check compares by reference against the first list entry and refuses
            // it, so the leading entry cannot be removed through this command.
            RemoveAclUsersAndGroups = new RelayCommand(serviceUser => OnRemoveAclUsersAndGroups((ServiceUser)serviceUser), serviceUser => (object)(ServiceUser)serviceUser != Acl.First());
        }

        #endregion

        #region Methods

        public override Task<bool> Validate()
        {
            // An empty list shows the error, and the same emptiness test then decides the returned
            // result.
            if (!Acl.Any())
            {
                ShowError(Resources.WebUIAclNotValid);
            }

            return Task.FromResult(Acl.Any());
        }

        private void OnAddAclUsersAndGroups()
        {
            var directoryObjectPickerDialog = new DirectoryObjectPickerDialog()
            {
                AllowedObjectTypes = ObjectTypes.Users | ObjectTypes.Groups,
                MultiSelect = true,
            };

            DirectoryObjectPickerDialogHelper.InitializeDirectoryObjectPickerDialog(directoryObjectPickerDialog);
            var result = directoryObjectPickerDialog.ShowDialog();
            // A cancelled dialog or an empty selection leaves the list unchanged.
            if (result != System.Windows.Forms.DialogResult.OK || directoryObjectPickerDialog.SelectedObject == null)
            {
                return;
            }

            foreach (var selectedObject in directoryObjectPickerDialog.SelectedObjects)
            {
                IdentityTypes identityType;
                // The class name is upper-cased so that "user" and "User" both match; any other
                // class makes `continue` skip to the next selected object.
                switch (selectedObject.SchemaClassName.ToUpperInvariant())
                {
                    case "USER":
                        identityType = IdentityTypes.User;
                        break;

                    case "GROUP":
                        identityType = IdentityTypes.Group;
                        break;

                    default: continue;
                }

                // If translation fails, the callback logs the exception verbosely and the user
                // sees an error naming the object's UPN, or its Name when the UPN is null.
                if (ActiveDirectoryHelper.TryGetDownLevelLogonName(selectedObject.FetchedAttributes[0] as byte[], out var downLevelLogonName,
                    exception => { LogVerbose(exception.ToString()); }))
                {
                    Model.AddEntryToAcl(downLevelLogonName, identityType);
                }
                else
                {
                    ShowError(Resources.ServiceLogonUserUnableToTranslate, selectedObject.Upn ?? selectedObject.Name);
                }
            }
        }

        private void OnRemoveAclUsersAndGroups(ServiceUser serviceUser)
        {
            // Removing from this collection removes the entry from Model.Acl as well, because both
            // are the same instance.
            Acl.Remove(serviceUser);
        }

        #endregion
    }
}
