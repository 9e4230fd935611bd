using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The settings of a document opened as a new version: its name and description, whether it becomes the official
    /// version and whether it is a sub-version, with the labels the new version would get.
    /// </summary>
    public class OpenNewVersionConfigurationViewModel : ReactiveObject
    {
        private readonly IFileNameValidator fileNameValidator;

        private string versionName;
        private string versionDescription;
        private bool openAsOfficialVersion;
        private bool openAsSubVersion;
        private bool isSubversioningEnabled;
        private bool isEnabled = true;
        private bool isVersionNameFocused;
        private string newFullVersionLabel;
        private string newSubVersionLabel;

        public OpenNewVersionConfigurationViewModel(IFileNameValidator fileNameValidator)
        {
            this.fileNameValidator = fileNameValidator;
        }

        public string VersionName
        {
            get => versionName;
            set => this.RaiseAndSetIfChanged(ref versionName, value);
        }

        public string VersionDescription
        {
            get => versionDescription;
            set => this.RaiseAndSetIfChanged(ref versionDescription, value);
        }

        public bool OpenAsOfficialVersion
        {
            get => openAsOfficialVersion;
            set => this.RaiseAndSetIfChanged(ref openAsOfficialVersion, value);
        }

        public bool OpenAsSubVersion
        {
            get => openAsSubVersion;
            set => this.RaiseAndSetIfChanged(ref openAsSubVersion, value);
        }

        public bool IsSubversioningEnabled
        {
            get => isSubversioningEnabled;
            set => this.RaiseAndSetIfChanged(ref isSubversioningEnabled, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => this.RaiseAndSetIfChanged(ref isEnabled, value);
        }

        /// <summary>Gets or sets whether the version name box has the keyboard focus (the view follows it).</summary>
        public bool IsVersionNameFocused
        {
            get => isVersionNameFocused;
            set => this.RaiseAndSetIfChanged(ref isVersionNameFocused, value);
        }

        /// <summary>Gets the label of the next full version (e.g. 4 after 3.2).</summary>
        public string NewFullVersionLabel
        {
            get => newFullVersionLabel;
            private set => this.RaiseAndSetIfChanged(ref newFullVersionLabel, value);
        }

        /// <summary>Gets the label of the next sub-version (e.g. 3.3 after 3.2).</summary>
        public string NewSubVersionLabel
        {
            get => newSubVersionLabel;
            private set => this.RaiseAndSetIfChanged(ref newSubVersionLabel, value);
        }

        /// <summary>Works out the labels of the next full version and sub-version from the latest label (major, minor).</summary>
        public void InitializeVersionLabels(int[] latestVersionLabel)
        {
            var label = latestVersionLabel ?? new int[0];
            var major = label.Length > 0 ? label[0] : 0;
            var minor = label.Length > 1 ? label[1] : 0;
            NewFullVersionLabel = (major + 1).ToString();
            NewSubVersionLabel = $"{major}.{minor + 1}";
        }

        /// <summary>Gets why the version name cannot be used (nothing when it can).</summary>
        public IEnumerable<string> ValidateVersionName()
        {
            return fileNameValidator.ValidateVersionName(this, VersionName).Select(result => result.Message).ToList();
        }

        public void ForceSetFocusToVersionNameTxtBox()
        {
            IsVersionNameFocused = false;
            IsVersionNameFocused = true;
        }
    }
}
