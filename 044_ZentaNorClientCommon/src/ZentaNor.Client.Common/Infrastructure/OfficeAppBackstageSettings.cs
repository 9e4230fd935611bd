namespace ZentaNor.Client.Common.Infrastructure
{
    using Microsoft.Win32;
    using ZentaNor.Client.Common.Contracts.Enums;
    using ZentaNor.Client.Common.Contracts.Interfaces;

    /// <summary>
    /// Class provides office application message and backstage settings
    /// </summary>
    public class OfficeAppBackstageSettings : OfficeAppSettings, IOfficeAppBackstageSettings
    {
        /// <summary>
        /// Format string to access ms office registry settings
        /// </summary>
        private const string MsOfficeGeneralSettingsPath = @"Software\\Microsoft\\Office\\{0}.0\\Common\\General";

        /// <summary>
        /// Registry path to FileSaveAs dialog settings
        /// </summary>
        private const string SkipOpenAndSaveAtBackstagePathKey = "SkipOpenAndSaveAsPlace";

        /// <summary>
        /// Flags values
        /// </summary>
        private const int ShowBackstage = 0;

        /// <summary>
        /// Gets or sets the Registry Adapter
        /// </summary>
        /// <value>
        /// The Registry Adapter.
        /// </value>
        public IRegistryAdapter RegistryAdapter { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeAppBackstageSettings"/> class.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        public OfficeAppBackstageSettings(IRegistryAdapter adapter)
            : base(adapter)
        {
            this.RegistryAdapter = adapter;
        }

        /// <summary>
        /// Gets  a value indicating whether [do not show backstage].
        /// </summary>
        /// <value>
        /// <c>true</c> if [do not show backstage]; otherwise, <c>false</c>.
        /// </value>
        public bool DoNotShowBackstage(Contracts.Enums.OfficeVersions officeVersion)
        {
            // The numeric value of officeVersion fills {0} as "<n>.0", for example 16 gives
            // "16.0".
            var value = this.RegistryAdapter.GetValue<int?>(
                RegistryHive.CurrentUser, 
                string.Format(MsOfficeGeneralSettingsPath, (int)officeVersion), 
                SkipOpenAndSaveAtBackstagePathKey);
            // A missing value means the backstage is shown, and any value other than 0 means it is
            // skipped. A value that is not an integer makes the conversion throw.
            return (value != null) && (value != ShowBackstage);
        }
    }
}
