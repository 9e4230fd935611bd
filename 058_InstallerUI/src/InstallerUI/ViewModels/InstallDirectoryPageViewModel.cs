/*
 * Lets the user choose the install folder with a folder browser and checks it before leaving the
 * page. InstallDirectory reads and writes Model.InstallDirectory directly, so the model holds the
 * only copy of the path. Validate writes back the normalised rooted form.
 */
namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Forms;

    using Common.Helpers;
    using Properties;

    public class InstallDirectoryPageViewModel : BaseViewModel
    {
        public InstallDirectoryPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(
            model,
            uiInteractionService)
        {
            SelectInstallDirectory = new RelayCommand(_ =>
            {
                OnSelectInstallDirectory();
            });
        }

        /// <summary>
        /// The browser opens at the current directory. Cancelling leaves the directory unchanged.
        /// GetFullPath normalises the chosen path, and if it throws, the chosen path is logged and
        /// shown with the error.
        /// </summary>
        private void OnSelectInstallDirectory()
        {
            var description = string.Format(
                Resources.InstallDirectoryFolderBrowserDescription,
                Resources.ProductName);
            var dialog = new FolderBrowserDialog
            {
                SelectedPath = InstallDirectory,
                Description = description
            };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                InstallDirectory = Path.GetFullPath(dialog.SelectedPath);
            }
            catch (Exception ex)
            {
                ShowAndLogError(ex, Resources.InstallDirectoryIsWrong, dialog.SelectedPath);
            }
        }

        public string InstallDirectory
        {
            get { return Model.InstallDirectory; }
            // The model is written and change notification raised only when the value actually
            // differs.
            set
            {
                if (value != Model.InstallDirectory)
                {
                    Model.InstallDirectory = value;
                    RaisePropertyChanged("InstallDirectory");
                }
            }
        }

        public override Task<bool> Validate()
        {
            // Only a path that resolves to a rooted full path passes, and that normalised value
            // replaces the typed one.
            var isRooted = PathHelper.TryGetRootedFullPath(InstallDirectory, out var installDirectory);
            if (isRooted)
            {
                InstallDirectory = installDirectory;
                return Task.FromResult(true);
            }

            ShowError(Resources.InstallDirectoryNotValid);
            return Task.FromResult(false);
        }

        public ICommand SelectInstallDirectory { get; }
    }
}
