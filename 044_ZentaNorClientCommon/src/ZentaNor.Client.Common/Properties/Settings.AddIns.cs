// The settings that the Office add-ins read from the client's settings: the applications whose open and save go to ZentaNor
// only, the links to local folders, the language of the add-ins' texts and Excel's share interception (AttachMatch).
using System.Configuration;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;

namespace ZentaNor.Client.Common.Properties
{
    public sealed partial class Settings : IAddInSettings, ILocalFoldersAccessSettings, ILocalizationSettingsAdapter
    {
        /// <summary>
        /// The default is a string that the settings provider converts to the property type, so
        /// "None" must stay a member name of AddInApplicationType.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"None")]
        public AddInApplicationType ForceOpenSaveToZentaNor
        {
            // The settings indexer returns object, so the stored value must be of the property's
            // type. Any other type makes this cast throw InvalidCastException. The same applies to
            // the three properties below.
            get { return (AddInApplicationType)this[nameof(ForceOpenSaveToZentaNor)]; }
            set { this[nameof(ForceOpenSaveToZentaNor)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool LocalFolderLinksDisabled
        {
            get { return (bool)this[nameof(LocalFolderLinksDisabled)]; }
            set { this[nameof(LocalFolderLinksDisabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"EN")]
        public string LanguageCode
        {
            get { return (string)this[nameof(LanguageCode)]; }
            set { this[nameof(LanguageCode)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool InterceptExcelShareAction
        {
            get { return (bool)this[nameof(InterceptExcelShareAction)]; }
            set { this[nameof(InterceptExcelShareAction)] = value; }
        }

        /// <summary>
        /// Only the read-only state of LanguageCode decides this; the other three settings are
        /// never checked.
        /// </summary>
        public bool Changeable => !IsReadOnlySettings(nameof(LanguageCode));

        /// <summary>
        /// These methods serve the interfaces and return exactly what the properties hold.
        /// </summary>
        public AddInApplicationType GetForceOpenSaveToZentaNor() => ForceOpenSaveToZentaNor;

        public bool GetLocalFolderLinksDisabled() => LocalFolderLinksDisabled;
    }
}
