namespace ZentaNor.Client.Common.Infrastructure
{
    using Contracts.Enums;
    using Contracts.Interfaces;
    using Microsoft.Win32;

    /// <summary>
    /// Class provides office application message and backstage settings
    /// </summary>
    public class OfficeAppSettings : IOfficeAppSettings
    {
        /// <summary>
        /// Format string to access ms office registry settings
        /// </summary>
        private const string MsOfficeOptionsPathFormat = @"Software\\Microsoft\\Office\\{0}.0\\{1}\\Options";

        /// <summary>
        /// Visio Application settings path format
        /// </summary>
        private const string VisioApplicationPathFormat = @"Software\\Microsoft\\Office\\{0}.0\\{1}\\Application";

        /// <summary>
        /// Registry path to KeepUnsavedChanges save dialog settings
        /// </summary>
        private const string KeepUnsavedChangesPathKey = "KeepUnsavedChanges";

        /// <summary>
        /// Registry path to BootToOfficeStart save dialog settings
        /// </summary>
        private const string DisableBootToOfficeStartKey = "DisableBootToOfficeStart";
        
        /// <summary>
        /// Flags values
        /// </summary>
        private const int UnsavedChanges = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeAppSettings"/> class.
        /// </summary>
        /// <param name="registryAdapter">The Registry Adapter</param>
        public OfficeAppSettings(IRegistryAdapter registryAdapter)
        {
            this.RegistryAdapter = registryAdapter;
        }

        /// <summary>
        /// Gets or sets the Registry Adapter
        /// </summary>
        /// <value>
        /// The Registry Adapter.
        /// </value>
        public IRegistryAdapter RegistryAdapter { get; set; }

        /// <summary>
        /// Gets  a value indicating whether [is keep unsaved changes enabled].
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="application">The application.</param>
        /// <returns>
        /// <c>true</c> if [is keep unsaved changes enabled]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsKeepUnsavedChangesEnabled(Contracts.Enums.OfficeVersions version, Contracts.Enums.OfficeApplications application)
        {
            // The version number fills {0} as "<n>.0", and the application's enum name fills {1}.
            // Word with version 16 reads the Options key under "16.0" and "Word".
            var value = this.RegistryAdapter.GetValue<int?>(
                RegistryHive.CurrentUser, 
                string.Format(MsOfficeOptionsPathFormat, (int)version, application), 
                KeepUnsavedChangesPathKey);
            // A missing value gives null, and null != 0 is true for int?. So only an explicit 0
            // turns this off.
            return value != UnsavedChanges;
        }

        /// <summary>
        /// Sets <see cref="DisableBootToOfficeStartKey"/> for specific <paramref name="version"/> and <paramref name="application"/>
        /// </summary>
        /// <param name="version">The office version.</param>
        /// <param name="application">The office application.</param>
        /// <param name="value">The value to set.</param>
        public void SetDisableBootToOfficeStart(Contracts.Enums.OfficeVersions version, Contracts.Enums.OfficeApplications application, bool value)
        {
            // Visio keeps this flag under its Application key, and every other application under
            // Options. It writes 1 or 0. SetKeyValue is called without its create flags, so with
            // RegistryAdapter nothing is written unless the key and the value already exist.
            this.RegistryAdapter.SetKeyValue(
                RegistryHive.CurrentUser,
                string.Format(application == Contracts.Enums.OfficeApplications.Visio ? VisioApplicationPathFormat : MsOfficeOptionsPathFormat, (int)version, application),
                DisableBootToOfficeStartKey,
                value ? 1 : 0);
        }
    }
}
