/*
 * Backs a dialog that lists top-level import items which failed validation, along with a
 * delete-emptied-folders option stored in user settings. SetItems builds one entry view model per
 * item in the InvalidItem state, using the factory. Each entry's disposal is tied to the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public class RootItemErrorsDialogViewModel : DialogReactiveObject
    {
        private readonly ViewModelFactory viewModelFactory;
        private readonly IUserSettingsAdapter userSettingsAdapter;
        private bool deleteEmptiedFolders;

        public RootItemErrorsDialogViewModel(ViewModelFactory viewModelFactory, IUserSettingsAdapter userSettingsAdapter)
        {
            this.viewModelFactory = viewModelFactory;
            this.userSettingsAdapter = userSettingsAdapter;
            // The initial value goes through the setter, so it is written back to settings right
            // away.
            DeleteEmptiedFolders = this.userSettingsAdapter.GetDeleteEmptiedFolders();
        }

        public List<RootItemErrorEntryViewModel> Items { get; private set; }

        public bool DeleteEmptiedFolders
        {
            get => deleteEmptiedFolders;
            set
            {
                // The value is saved on every assignment, even when it is unchanged, before the
                // property change is raised.
                userSettingsAdapter.SaveDeleteEmptiedFolders(value);
                this.RaiseAndSetIfChanged(ref deleteEmptiedFolders, value);
            }
        }

        public void SetItems(IEnumerable<ImportSessionItem> invalidItems)
        {
            // A null input gives an empty list, and items in any state other than InvalidItem are
            // skipped.
            Items = invalidItems?.Where(item => item.State == ImportSessionItemState.InvalidItem)
                                 .Select(item =>
                                         {
                                             var model =
                                                 viewModelFactory.GetRootItemErrorEntryViewModel()
                                                                 .DisposeWith(this);
                                             model.Path = item.FullPath;
                                             model.Error = GetErrorText(item);
                                             model.IsFolder = item.IsFolder;
                                             return model;
                                         })
                                 .ToList() ?? new List<RootItemErrorEntryViewModel>();
        }

        private string GetErrorText(ImportSessionItem item)
        {
            // Only two error codes have text, and any other code shows an empty error.
            switch (item.ErrorCode)
            {
                case ErrorCode.TooManySubfolders:
                    return Resources.ImportSubFoldersLimitationError;
                case ErrorCode.EmptyFolder:
                    return Resources.ImportEmptyFolderError;
                default:
                    return string.Empty;
            }
        }
    }
}
