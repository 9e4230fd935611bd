/*
 * Keeps both the storage location loaded from the database and the one edited on the page.
 * Validate resolves the edited text into a rooted full path. If that text differs from the loaded
 * value, it asks for confirmation first. Only after these checks pass does it write the full path
 * into Model.StorageLocation. SetStorageLocation must run before Validate for the change check to
 * apply.
 */
using System.Threading.Tasks;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.InstallerUI.Dialogs;
using ZentaNor.LDService.InstallerUI.Properties;

namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    public class StorageLocationPageViewModel : BaseViewModel
    {
        #region Fields

        private string oldStorageLocation;
        private string storageLocation;

        #endregion

        #region Properties

        public string StorageLocation
        {
            get => storageLocation;
            set => RaiseAndSetIfChanged(ref storageLocation, value);
        }

        #endregion

        #region Constructors

        public StorageLocationPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
        }

        #endregion

        #region Methods

        public void SetStorageLocation(string dbStorageLocation)
        {
            // The loaded value is remembered even when it is null or empty. In that case the page
            // text stays untouched and no confirmation is asked later.
            oldStorageLocation = dbStorageLocation;
            if (!string.IsNullOrEmpty(dbStorageLocation))
            {
                StorageLocation = dbStorageLocation;
            }
        }

        public override Task<bool> Validate()
        {
            if (!PathHelper.TryGetRootedFullPath(StorageLocation, out var fullStorageLocation))
            {
                ShowError(Resources.StorageLocationNotValid);
                return Task.FromResult(false);
            }

            // The comparison uses the raw text rather than the resolved path and ignores case, so
            // "D:\Data" against "d:\data" asks nothing.
            if (!string.IsNullOrEmpty(oldStorageLocation) && !string.Equals(oldStorageLocation, StorageLocation, System.StringComparison.OrdinalIgnoreCase))
            {
                var confirmationVm = new ConfirmSaveGlobalSettingsViewModel { Message = Resources.GlobalStorageLocationChangedConfirmationMessage };
                bool? dialogConfirmed = ShowDialog<SaveGlobalSettingsConfirmDialog>(confirmationVm);

                // Choosing discard puts the loaded value back on the page, whatever the dialog
                // returned.
                if (confirmationVm.DiscardSettings)
                {
                    StorageLocation = oldStorageLocation;
                }

                // A dialog closed without a result gives null, which counts as not confirmed and
                // blocks leaving the page.
                if (!dialogConfirmed.GetValueOrDefault())
                {
                    return Task.FromResult(false);
                }
            }

            Model.StorageLocation = fullStorageLocation;
            return Task.FromResult(true);
        }

        #endregion
    }
}
