using System.Linq;
using System.Windows.Input;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The dialog that opens a version that is not the latest or official one as a new version: the version opened, and the
    /// name, description, official and sub-version settings of the new version.
    /// </summary>
    public class OpenAsNewVersionConfigurationDialogViewModel : DialogReactiveObject
    {
        private string versionLabel;

        public OpenAsNewVersionConfigurationDialogViewModel(OpenNewVersionConfigurationViewModel openNewVersionConfigurationViewModel)
        {
            OpenNewVersionConfigurationViewModel = openNewVersionConfigurationViewModel;
            OpenDocumentCommand = ReactiveCommand.Create().OnExecuteCompleted<object>(_ =>
            {
                if (OpenNewVersionConfigurationViewModel.ValidateVersionName().Any())
                {
                    OpenNewVersionConfigurationViewModel.ForceSetFocusToVersionNameTxtBox();
                }
                else
                {
                    CloseDialogCommand.Execute(true);
                }
            });
        }

        /// <summary>Gets the label of the version opened.</summary>
        public string VersionLabel
        {
            get => versionLabel;
            private set => this.RaiseAndSetIfChanged(ref versionLabel, value);
        }

        public OpenNewVersionConfigurationViewModel OpenNewVersionConfigurationViewModel { get; }

        /// <summary>Gets the command that closes the dialog with true once the version name is valid.</summary>
        public ICommand OpenDocumentCommand { get; }

        /// <summary>The new version is official when the version opened is, and a full version unless the user asks for a sub-version.</summary>
        public void Initialize(bool isOfficialVersion, string versionLabel, bool isSubversioningEnabled, int[] latestVersionLabel)
        {
            VersionLabel = versionLabel;
            OpenNewVersionConfigurationViewModel.OpenAsOfficialVersion = isOfficialVersion;
            OpenNewVersionConfigurationViewModel.OpenAsSubVersion = false;
            OpenNewVersionConfigurationViewModel.IsSubversioningEnabled = isSubversioningEnabled;
            OpenNewVersionConfigurationViewModel.InitializeVersionLabels(latestVersionLabel);
        }
    }
}
