// The settings of the ZentaNor client (Visual Studio's Settings.settings class, written out by hand): the keys that the
// client, the add-ins and the settings interfaces read, with their defaults. A value that the administrator writes under
// HKLM\Software\VelveDex\ZentaNor (named as in RegistrySettingsNames) wins over the user's and makes the setting read-only.
using System;
using System.ComponentModel;
using System.Configuration;
using Microsoft.Win32;
using ZentaNor.Checksum.Enumerations;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts;

namespace ZentaNor.Client.Common.Properties
{
    public sealed partial class Settings : ApplicationSettingsBase,
        ILoggingSettings, IAutoUpdateSettings, IStampingSettings, ICacheSettings, IHostProcessSettings, IProxySettings,
        INotificationsSettings, IDocumentNotificationsSettings, INavigationSettings, IEmailFilingSettings, IVisualSettings,
        ILoginSettings, IDocumentConversionSettings, ISavingProcessSettings, IDataBaseConnectionSettings, IOpenDocumentsSettings,
        ISaveAsDialogVisualSettings, IOutlookViewSettings, IFileNameFormatingSettings, IWordCompareSettings, IChromeExtensionSettings,
        IDocumentImportSettings, IEchoingSettings, IHostSettings, IDocumentUploaderConfiguration
    {
        /// <summary>
        /// Subkey of HKEY_LOCAL_MACHINE that is looked up on every setting read; a value in it with
        /// a setting's name overrides that setting. In a 32-bit process on 64-bit Windows, the
        /// Software key is redirected to its WOW6432Node view.
        /// </summary>
        private const string AppRegistryPath = "Software\\VelveDex\\ZentaNor";

        /// <summary>
        /// Synchronized marks this one instance so that the base class locks its own reads and
        /// writes. Every caller, including FileSystemPathsProvider.GetRootFolder(), shares this
        /// instance and so sees the same in-memory values.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// True whenever the machine key holds a value with this name, whatever that value is; the
        /// indexer then hides the user's own value.
        /// </summary>
        public bool IsReadOnlySettings(string settingName)
        {
            // A missing key, or a key without this value, gives null and so false.
            return GetLockedValue(settingName) != null;
        }

        /// <summary>
        /// Returns the default as written in the DefaultSettingValue attribute, which is text: for
        /// ContentLifetime it is the string "30", not the int 30. An unknown name, or a setting
        /// with no default such as OnConflictDefaultBehaviorSetting, gives null.
        /// </summary>
        public object GetDefaultValue(string settingName)
        {
            return Properties[settingName]?.DefaultValue;
        }

        /// <summary>
        /// Every typed property below reads and writes through this indexer under its own name, so
        /// the machine override applies to all of them.
        /// </summary>
        public override object this[string propertyName]
        {
            get
            {
                // Looked up first, so an administrator's value wins over both the stored user
                // value and the default.
                var lockedValue = GetLockedValue(propertyName);
                if (lockedValue == null)
                {
                    // With no machine value, the settings system returns the user's stored value
                    // if one was saved, otherwise the parsed default.
                    return base[propertyName];
                }
                // The registry value is turned into text and parsed with the converter for the
                // setting's declared type, so it must be text that converter accepts. A REG_DWORD
                // 45 becomes "45" and then int 45 for ContentLifetime, and a bool setting needs
                // the text True or False. A nullable enum setting is parsed through the converter
                // of its underlying enum.
                var type = Properties[propertyName].PropertyType;
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(lockedValue.ToString());
            }
            // Writes go to the user value even when the setting is locked; that value stays hidden
            // while the registry value exists. A set changes only the in-memory value until Save
            // is called on the instance.
            set { base[propertyName] = value; }
        }

        private static object GetLockedValue(string settingName)
        {
            // Opens the key read-only and disposes it at once. Nothing is cached, so a change
            // under the key shows on the next read, and a missing key gives null, which means not
            // locked.
            using (var key = Registry.LocalMachine.OpenSubKey(AppRegistryPath))
            {
                return key?.GetValue(settingName);
            }
        }

        /// <summary>
        /// Each property passes nameof(itself) to the indexer, so the property name is also the key
        /// of the stored user value and the registry value name; renaming a property moves both.
        /// UserScopedSetting gives a per-user value with a getter and a setter, and the verbatim
        /// default holds a single backslash.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"ZentaNor\Logs")]
        public string LogFolderName
        {
            get { return (string)this[nameof(LogFolderName)]; }
            set { this[nameof(LogFolderName)] = value; }
        }

        /// <summary>
        /// Bool defaults are the text True or False, which the settings system parses when no
        /// stored value exists.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool AutoUpdateEnabled
        {
            get { return (bool)this[nameof(AutoUpdateEnabled)]; }
            set { this[nameof(AutoUpdateEnabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool PromptForAutomaticUpdates
        {
            get { return (bool)this[nameof(PromptForAutomaticUpdates)]; }
            set { this[nameof(PromptForAutomaticUpdates)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool DontShowStampConflictDialog
        {
            get { return (bool)this[nameof(DontShowStampConflictDialog)]; }
            set { this[nameof(DontShowStampConflictDialog)] = value; }
        }

        /// <summary>
        /// Has no DefaultSettingValue, so the getter returns null until something is stored; the
        /// cast to a nullable enum carries that null through.
        /// </summary>
        [UserScopedSetting]
        public OnConflictBehavior? OnConflictDefaultBehaviorSetting
        {
            get { return (OnConflictBehavior?)this[nameof(OnConflictDefaultBehaviorSetting)]; }
            set { this[nameof(OnConflictDefaultBehaviorSetting)] = value; }
        }

        /// <summary>
        /// Empty by default; the getter returns the stored text unchanged, and nothing here checks
        /// its format.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"")]
        public string StampingFormat
        {
            get { return (string)this[nameof(StampingFormat)]; }
            set { this[nameof(StampingFormat)] = value; }
        }

        /// <summary>
        /// Enum defaults are member names parsed by the enum's converter, so the text must match a
        /// member of StampLocation exactly; a registry override is parsed the same way.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"None")]
        public StampLocation StampingLocationSetting
        {
            get { return (StampLocation)this[nameof(StampingLocationSetting)]; }
            set { this[nameof(StampingLocationSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool LoadOnStart
        {
            get { return (bool)this[nameof(LoadOnStart)]; }
            set { this[nameof(LoadOnStart)] = value; }
        }

        /// <summary>
        /// Int defaults are parsed from the attribute text, for example "30" to 30. No range is
        /// checked here, so a stored 0 or negative value comes back as it is.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"30")]
        public int ContentLifetime
        {
            get { return (int)this[nameof(ContentLifetime)]; }
            set { this[nameof(ContentLifetime)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"60")]
        public int SettingsLifetime
        {
            get { return (int)this[nameof(SettingsLifetime)]; }
            set { this[nameof(SettingsLifetime)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool CacheFavoriteWorkspaces
        {
            get { return (bool)this[nameof(CacheFavoriteWorkspaces)]; }
            set { this[nameof(CacheFavoriteWorkspaces)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string EchoingClientPath
        {
            get { return (string)this[nameof(EchoingClientPath)]; }
            set { this[nameof(EchoingClientPath)] = value; }
        }

        /// <summary>
        /// Starts at Automatic, while ProxyHost and ProxyPort below start empty and at 0; nothing
        /// here ties the three together.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"Automatic")]
        public ProxyOptions ProxyOptionSetting
        {
            get { return (ProxyOptions)this[nameof(ProxyOptionSetting)]; }
            set { this[nameof(ProxyOptionSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string ProxyHost
        {
            get { return (string)this[nameof(ProxyHost)]; }
            set { this[nameof(ProxyHost)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"0")]
        public int ProxyPort
        {
            get { return (int)this[nameof(ProxyPort)]; }
            set { this[nameof(ProxyPort)] = value; }
        }

        /// <summary>
        /// Default 20; any int, including 0 or less, is returned unchanged.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"20")]
        public int NotificationDocumentsNumber
        {
            get { return (int)this[nameof(NotificationDocumentsNumber)]; }
            set { this[nameof(NotificationDocumentsNumber)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"Both")]
        public OfflineModeNotification OfflineModeNotification
        {
            get { return (OfflineModeNotification)this[nameof(OfflineModeNotification)]; }
            set { this[nameof(OfflineModeNotification)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool WarnIfNotOfficialVersion
        {
            get { return (bool)this[nameof(WarnIfNotOfficialVersion)]; }
            set { this[nameof(WarnIfNotOfficialVersion)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool PinActivityCenterOnStartup
        {
            get { return (bool)this[nameof(PinActivityCenterOnStartup)]; }
            set { this[nameof(PinActivityCenterOnStartup)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool CheckDisabledAddins
        {
            get { return (bool)this[nameof(CheckDisabledAddins)]; }
            set { this[nameof(CheckDisabledAddins)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool ShowZeroByteError
        {
            get { return (bool)this[nameof(ShowZeroByteError)]; }
            set { this[nameof(ShowZeroByteError)] = value; }
        }

        /// <summary>
        /// The default text BaloonNotification must match a member name of
        /// ImportFinishedNotificationType as it is spelled, or the default cannot be parsed.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"BaloonNotification")]
        public ImportFinishedNotificationType ImportFinishedNotificationType
        {
            get { return (ImportFinishedNotificationType)this[nameof(ImportFinishedNotificationType)]; }
            set { this[nameof(ImportFinishedNotificationType)] = value; }
        }

        /// <summary>
        /// Stored as a plain int, not an enum, so any number is accepted; the default is 1.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"1")]
        public int UploadingNotificationMode
        {
            get { return (int)this[nameof(UploadingNotificationMode)]; }
            set { this[nameof(UploadingNotificationMode)] = value; }
        }

        /// <summary>
        /// This and the four switches below are independent; all start True except
        /// UploadInProgressNotification, which starts False.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool CheckOutNotification
        {
            get { return (bool)this[nameof(CheckOutNotification)]; }
            set { this[nameof(CheckOutNotification)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool UploadStartNotification
        {
            get { return (bool)this[nameof(UploadStartNotification)]; }
            set { this[nameof(UploadStartNotification)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool UploadInProgressNotification
        {
            get { return (bool)this[nameof(UploadInProgressNotification)]; }
            set { this[nameof(UploadInProgressNotification)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool UploadSuccessfulNotification
        {
            get { return (bool)this[nameof(UploadSuccessfulNotification)]; }
            set { this[nameof(UploadSuccessfulNotification)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool CheckInNotification
        {
            get { return (bool)this[nameof(CheckInNotification)]; }
            set { this[nameof(CheckInNotification)] = value; }
        }

        /// <summary>
        /// This and the four navigation settings below are stored as free text, not enums, so no
        /// value is checked against a list here. WEPP open and Outlook attach start on
        /// RecentDocuments, WEPP save on RecentLocations, and Outlook save and send-and-file on
        /// SuggestedLocation.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"RecentDocuments")]
        public string WEPPOpenNavigation
        {
            get { return (string)this[nameof(WEPPOpenNavigation)]; }
            set { this[nameof(WEPPOpenNavigation)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"RecentLocations")]
        public string WEPPSaveNavigation
        {
            get { return (string)this[nameof(WEPPSaveNavigation)]; }
            set { this[nameof(WEPPSaveNavigation)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"RecentDocuments")]
        public string OutlookAttachNavigation
        {
            get { return (string)this[nameof(OutlookAttachNavigation)]; }
            set { this[nameof(OutlookAttachNavigation)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"SuggestedLocation")]
        public string OutlookSaveNavigation
        {
            get { return (string)this[nameof(OutlookSaveNavigation)]; }
            set { this[nameof(OutlookSaveNavigation)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"SuggestedLocation")]
        public string OutlookSendAndFileNavigation
        {
            get { return (string)this[nameof(OutlookSendAndFileNavigation)]; }
            set { this[nameof(OutlookSendAndFileNavigation)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string WorkspacesNavigationCabinet
        {
            get { return (string)this[nameof(WorkspacesNavigationCabinet)]; }
            set { this[nameof(WorkspacesNavigationCabinet)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"SummaryView")]
        public WorkspacesViewTypes WorkspacesDefaultViewSetting
        {
            get { return (WorkspacesViewTypes)this[nameof(WorkspacesDefaultViewSetting)]; }
            set { this[nameof(WorkspacesDefaultViewSetting)] = value; }
        }

        /// <summary>
        /// This and the four filing switches below are read independently; DeleteEmailsFromOutlook
        /// and AllowDuplicatesFiling start False, the others True.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool PromptFileEmails
        {
            get { return (bool)this[nameof(PromptFileEmails)]; }
            set { this[nameof(PromptFileEmails)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool ShowEmailsInAC
        {
            get { return (bool)this[nameof(ShowEmailsInAC)]; }
            set { this[nameof(ShowEmailsInAC)] = value; }
        }

        /// <summary>
        /// DoNotRetain must name a member of RetainProfileAttributeMode; a registry override is
        /// parsed from text in the same way.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"DoNotRetain")]
        public RetainProfileAttributeMode RetainProfileAttributesSetting
        {
            get { return (RetainProfileAttributeMode)this[nameof(RetainProfileAttributesSetting)]; }
            set { this[nameof(RetainProfileAttributesSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool DeleteEmailsFromOutlook
        {
            get { return (bool)this[nameof(DeleteEmailsFromOutlook)]; }
            set { this[nameof(DeleteEmailsFromOutlook)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool AddEmailsToRecents
        {
            get { return (bool)this[nameof(AddEmailsToRecents)]; }
            set { this[nameof(AddEmailsToRecents)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool AllowDuplicatesFiling
        {
            get { return (bool)this[nameof(AllowDuplicatesFiling)]; }
            set { this[nameof(AllowDuplicatesFiling)] = value; }
        }

        /// <summary>
        /// Default 100; nothing here bounds it.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"100")]
        public int EmailUploadLimit
        {
            get { return (int)this[nameof(EmailUploadLimit)]; }
            set { this[nameof(EmailUploadLimit)] = value; }
        }

        /// <summary>
        /// DeDupeEML and UnicodeInEML start True, and ConvertToMht and FileSMIMEDecrypted below
        /// start False.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool DeDupeEML
        {
            get { return (bool)this[nameof(DeDupeEML)]; }
            set { this[nameof(DeDupeEML)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool UnicodeInEML
        {
            get { return (bool)this[nameof(UnicodeInEML)]; }
            set { this[nameof(UnicodeInEML)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool ConvertToMht
        {
            get { return (bool)this[nameof(ConvertToMht)]; }
            set { this[nameof(ConvertToMht)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool FileSMIMEDecrypted
        {
            get { return (bool)this[nameof(FileSMIMEDecrypted)]; }
            set { this[nameof(FileSMIMEDecrypted)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool ShowExtOutlookFeatures
        {
            get { return (bool)this[nameof(ShowExtOutlookFeatures)]; }
            set { this[nameof(ShowExtOutlookFeatures)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool AllowFolderViewUpdate
        {
            get { return (bool)this[nameof(AllowFolderViewUpdate)]; }
            set { this[nameof(AllowFolderViewUpdate)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool ShowCompareDocuments
        {
            get { return (bool)this[nameof(ShowCompareDocuments)]; }
            set { this[nameof(ShowCompareDocuments)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool DeliverSecuredLinkEnabled
        {
            get { return (bool)this[nameof(DeliverSecuredLinkEnabled)]; }
            set { this[nameof(DeliverSecuredLinkEnabled)] = value; }
        }

        /// <summary>
        /// No default, so the getter returns null until a value is stored, like
        /// OnConflictDefaultBehaviorSetting.
        /// </summary>
        [UserScopedSetting]
        public EmailSelectedSaveTypes? OutlookDefaultSaveSelectedItemSetting
        {
            get { return (EmailSelectedSaveTypes?)this[nameof(OutlookDefaultSaveSelectedItemSetting)]; }
            set { this[nameof(OutlookDefaultSaveSelectedItemSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool MIPEnabled
        {
            get { return (bool)this[nameof(MIPEnabled)]; }
            set { this[nameof(MIPEnabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string LoginRepoID
        {
            get { return (string)this[nameof(LoginRepoID)]; }
            set { this[nameof(LoginRepoID)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool StoreRefreshToken
        {
            get { return (bool)this[nameof(StoreRefreshToken)]; }
            set { this[nameof(StoreRefreshToken)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool LowMemoryUsageMode
        {
            get { return (bool)this[nameof(LowMemoryUsageMode)]; }
            set { this[nameof(LowMemoryUsageMode)] = value; }
        }

        /// <summary>
        /// DefaultBrowser must match a member of AuthorizationMethod.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"DefaultBrowser")]
        public AuthorizationMethod AuthorizationMethod
        {
            get { return (AuthorizationMethod)this[nameof(AuthorizationMethod)]; }
            set { this[nameof(AuthorizationMethod)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool OpenBrowserAutomatically
        {
            get { return (bool)this[nameof(OpenBrowserAutomatically)]; }
            set { this[nameof(OpenBrowserAutomatically)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool PreserveAttachmentMarkup
        {
            get { return (bool)this[nameof(PreserveAttachmentMarkup)]; }
            set { this[nameof(PreserveAttachmentMarkup)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool WordAllowBackgroundSaving
        {
            get { return (bool)this[nameof(WordAllowBackgroundSaving)]; }
            set { this[nameof(WordAllowBackgroundSaving)] = value; }
        }

        /// <summary>
        /// Application-scoped and with only a getter: the value comes from the application
        /// configuration file, the registry override, or the default False.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"False")]
        public bool DisableDatabaseEncryption
        {
            get { return (bool)this[nameof(DisableDatabaseEncryption)]; }
        }

        /// <summary>
        /// Also application-scoped and read-only here; Direct must name a member of
        /// DataBaseConnectionType.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"Direct")]
        public DataBaseConnectionType DataBaseConnectionType
        {
            get { return (DataBaseConnectionType)this[nameof(DataBaseConnectionType)]; }
        }

        /// <summary>
        /// This and the next two switches start False, and each is read on its own.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool StartExcelBeforeDownload
        {
            get { return (bool)this[nameof(StartExcelBeforeDownload)]; }
            set { this[nameof(StartExcelBeforeDownload)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool StartWordBeforeDownload
        {
            get { return (bool)this[nameof(StartWordBeforeDownload)]; }
            set { this[nameof(StartWordBeforeDownload)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool StartVisioBeforeDownload
        {
            get { return (bool)this[nameof(StartVisioBeforeDownload)]; }
            set { this[nameof(StartVisioBeforeDownload)] = value; }
        }

        /// <summary>
        /// The default must name a member of DocumentOpenMethod.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"Default")]
        public DocumentOpenMethod DocumentOpenMethod
        {
            get { return (DocumentOpenMethod)this[nameof(DocumentOpenMethod)]; }
            set { this[nameof(DocumentOpenMethod)] = value; }
        }

        [ApplicationScopedSetting][DefaultSettingValue(@"True")]
        public bool SecurityTemplatesVisibilitySetting
        {
            get { return (bool)this[nameof(SecurityTemplatesVisibilitySetting)]; }
        }

        /// <summary>
        /// Normal must name a member of RegionStates; the setter takes any member.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"Normal")]
        public RegionStates OutlookNavigationPaneRegionStateSetting
        {
            get { return (RegionStates)this[nameof(OutlookNavigationPaneRegionStateSetting)]; }
            set { this[nameof(OutlookNavigationPaneRegionStateSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool EnableUSPTOFileNameFormat
        {
            get { return (bool)this[nameof(EnableUSPTOFileNameFormat)]; }
            set { this[nameof(EnableUSPTOFileNameFormat)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"Back")]
        public DocIDLocation DocIDLocation
        {
            get { return (DocIDLocation)this[nameof(DocIDLocation)]; }
            set { this[nameof(DocIDLocation)] = value; }
        }

        /// <summary>
        /// Empty by default; the text is kept as it is, and no list inside it is parsed here.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"")]
        public string CompareDialogExtendedExtensions
        {
            get { return (string)this[nameof(CompareDialogExtendedExtensions)]; }
            set { this[nameof(CompareDialogExtendedExtensions)] = value; }
        }

        /// <summary>
        /// This and the next setting are application-scoped with only getters, and both are True by
        /// default.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"True")]
        public bool BrowserExtensionDeleteOnSuccess
        {
            get { return (bool)this[nameof(BrowserExtensionDeleteOnSuccess)]; }
        }

        [ApplicationScopedSetting][DefaultSettingValue(@"True")]
        public bool BrowserExtensionPopUpAfterDownload
        {
            get { return (bool)this[nameof(BrowserExtensionPopUpAfterDownload)]; }
        }

        /// <summary>
        /// DocumentImportEnabled starts True and DocumentImportAllowEmptyFolders starts False.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool DocumentImportEnabled
        {
            get { return (bool)this[nameof(DocumentImportEnabled)]; }
            set { this[nameof(DocumentImportEnabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool DocumentImportAllowEmptyFolders
        {
            get { return (bool)this[nameof(DocumentImportAllowEmptyFolders)]; }
            set { this[nameof(DocumentImportAllowEmptyFolders)] = value; }
        }

        /// <summary>
        /// Import limits by default: 10000 items per session, 10 queued sessions, 1000 queued root
        /// items and 10000 queued items. Each is an independent int, and nothing here keeps one
        /// below another.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"10000")]
        public int DocumentImportMaxSessionItems
        {
            get { return (int)this[nameof(DocumentImportMaxSessionItems)]; }
            set { this[nameof(DocumentImportMaxSessionItems)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"10")]
        public int DocumentImportMaxQueuedSessions
        {
            get { return (int)this[nameof(DocumentImportMaxQueuedSessions)]; }
            set { this[nameof(DocumentImportMaxQueuedSessions)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"1000")]
        public int DocumentImportMaxQueuedSessionRootItems
        {
            get { return (int)this[nameof(DocumentImportMaxQueuedSessionRootItems)]; }
            set { this[nameof(DocumentImportMaxQueuedSessionRootItems)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"10000")]
        public int DocumentImportMaxQueuedSessionItems
        {
            get { return (int)this[nameof(DocumentImportMaxQueuedSessionItems)]; }
            set { this[nameof(DocumentImportMaxQueuedSessionItems)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool AllowImportToClosedAttributes
        {
            get { return (bool)this[nameof(AllowImportToClosedAttributes)]; }
            set { this[nameof(AllowImportToClosedAttributes)] = value; }
        }

        /// <summary>
        /// EchoRetention and BackupRetention below both default to 30, with no range check.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"30")]
        public int EchoRetention
        {
            get { return (int)this[nameof(EchoRetention)]; }
            set { this[nameof(EchoRetention)] = value; }
        }

        /// <summary>
        /// Read by FileSystemPathsProvider.GetRootFolder. When it is null or empty, the root folder
        /// is the local application data folder joined with RootEchoFolderName, for example
        /// %LOCALAPPDATA%\ZentaNor with the defaults; otherwise this path is used as it is. In both
        /// cases the folder is created if it is missing.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"")]
        public string EchoingFolderPath
        {
            get { return (string)this[nameof(EchoingFolderPath)]; }
            set { this[nameof(EchoingFolderPath)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string DataBaseFolderPath
        {
            get { return (string)this[nameof(DataBaseFolderPath)]; }
            set { this[nameof(DataBaseFolderPath)] = value; }
        }

        /// <summary>
        /// Used only when EchoingFolderPath is empty, so changing it has no effect while a custom
        /// echoing folder is set.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"ZentaNor")]
        public string RootEchoFolderName
        {
            get { return (string)this[nameof(RootEchoFolderName)]; }
            set { this[nameof(RootEchoFolderName)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"30")]
        public int BackupRetention
        {
            get { return (int)this[nameof(BackupRetention)]; }
            set { this[nameof(BackupRetention)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool TurnOnPDC
        {
            get { return (bool)this[nameof(TurnOnPDC)]; }
            set { this[nameof(TurnOnPDC)] = value; }
        }

        /// <summary>
        /// No default: the getter returns null until a tab is stored.
        /// </summary>
        [UserScopedSetting]
        public ActivityCenterTab? ActivityCenterDefaultTabSetting
        {
            get { return (ActivityCenterTab?)this[nameof(ActivityCenterDefaultTabSetting)]; }
            set { this[nameof(ActivityCenterDefaultTabSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool DisableManualOffline
        {
            get { return (bool)this[nameof(DisableManualOffline)]; }
            set { this[nameof(DisableManualOffline)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string Host
        {
            get { return (string)this[nameof(Host)]; }
            set { this[nameof(Host)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool ShowInternalHosts
        {
            get { return (bool)this[nameof(ShowInternalHosts)]; }
            set { this[nameof(ShowInternalHosts)] = value; }
        }

        /// <summary>
        /// Application-scoped long parsed from text by the Int64 converter. The default 8388608
        /// equals 8 × 1024 × 1024, and the 104857600 of MultipartUploadMinDocSize equals 100 × 1024
        /// × 1024, which is 12.5 times this value.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"8388608")]
        public long PartSize
        {
            get { return (long)this[nameof(PartSize)]; }
        }

        /// <summary>
        /// SHA256 and Base64 must name members of ChecksumAlgorithm and OutputStringFormat; both
        /// settings are application-scoped and read-only here.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"SHA256")]
        public ChecksumAlgorithm ChecksumAlgorithm
        {
            get { return (ChecksumAlgorithm)this[nameof(ChecksumAlgorithm)]; }
        }

        [ApplicationScopedSetting][DefaultSettingValue(@"Base64")]
        public OutputStringFormat ChecksumOutputFormat
        {
            get { return (OutputStringFormat)this[nameof(ChecksumOutputFormat)]; }
        }

        /// <summary>
        /// Application-scoped; nothing here checks that it stays above PartSize.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"104857600")]
        public long MultipartUploadMinDocSize
        {
            get { return (long)this[nameof(MultipartUploadMinDocSize)]; }
        }

        /// <summary>
        /// Default 60; like the thresholds below, it is a plain int with no range check.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"60")]
        public int OpenedDocumentsCheckInterval
        {
            get { return (int)this[nameof(OpenedDocumentsCheckInterval)]; }
            set { this[nameof(OpenedDocumentsCheckInterval)] = value; }
        }

        /// <summary>
        /// Defaults to 3, with 7 for OpenedDocumentsCheckInThreshold; nothing here keeps the
        /// warning threshold below the check-in threshold.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"3")]
        public int OpenedDocumentsWarningThreshold
        {
            get { return (int)this[nameof(OpenedDocumentsWarningThreshold)]; }
            set { this[nameof(OpenedDocumentsWarningThreshold)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"7")]
        public int OpenedDocumentsCheckInThreshold
        {
            get { return (int)this[nameof(OpenedDocumentsCheckInThreshold)]; }
            set { this[nameof(OpenedDocumentsCheckInThreshold)] = value; }
        }

        /// <summary>
        /// Default True; read through the same machine override as every other setting.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool OpenedDocumentsWarningEnabled
        {
            get { return (bool)this[nameof(OpenedDocumentsWarningEnabled)]; }
            set { this[nameof(OpenedDocumentsWarningEnabled)] = value; }
        }
    }
}
