/*
 * Names of registry settings, kept as string constants. Most use nameof, so the stored name
 * matches the constant's identifier exactly. The rest are literals whose text differs from the
 * identifier in casing, prefix or plural form. Changing any value changes the name that callers
 * look up.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public static class RegistrySettingsNames
    {
        public const string AutoUpdateEnabled = nameof(AutoUpdateEnabled);

        public const string PromptForAutomaticUpdates = nameof(PromptForAutomaticUpdates);

        public const string EchoRetention = nameof(EchoRetention);

        public const string BackupRetention = nameof(BackupRetention);

        public const string EchoingFolderPath = nameof(EchoingFolderPath);
        public const string EchoingClientPath = nameof(EchoingClientPath);
        public const string Host = nameof(Host);


        public const string ProxyOption = nameof(ProxyOption);

        public const string ProxyHost = nameof(ProxyHost);

        public const string ProxyPort = nameof(ProxyPort);

        public const string StampingLocation = nameof(StampingLocation);

        public const string DontShowStampConflictDialog = nameof(DontShowStampConflictDialog);

        public const string OnConflictDefaultBehavior = nameof(OnConflictDefaultBehavior);

        public const string TracingEnabled = nameof(TracingEnabled);

        /// <summary>
        /// A literal is used because the stored name begins with upper-case WEPP, which nameof of
        /// this identifier would not produce.
        /// </summary>
        public const string WeppOpenNavigation = "WEPPOpenNavigation";

        public const string WeppSaveNavigation = "WEPPSaveNavigation";

        public const string OutlookAttachNavigation = nameof(OutlookAttachNavigation);

        public const string OutlookSaveNavigation = nameof(OutlookSaveNavigation);

        public const string WorkspacesDefaultView = nameof(WorkspacesDefaultView);

        /// <summary>
        /// The stored name uses singular Notification, unlike the constant's plural identifier.
        /// </summary>
        public const string NotificationsDocumentsNumber = "NotificationDocumentsNumber";

        /// <summary>
        /// Stored without the Default prefix that the identifier has.
        /// </summary>
        public const string DefaultWorkspacesNavigationCabinet = "WorkspacesNavigationCabinet";

        public const string PromptFileEmails = nameof(PromptFileEmails);

        public const string OutlookSendAndFileNavigation = nameof(OutlookSendAndFileNavigation);

        /// <summary>
        /// Stored as ShowEmailsInAC, with a plural Emails and upper-case AC.
        /// </summary>
        public const string ShowEmailInAc = "ShowEmailsInAC";

        public const string WarnIfNotOfficialVersion = nameof(WarnIfNotOfficialVersion);

        public const string PinActivityCenterOnStartup = "PinActivityCenterOnStartup";
        /// <summary>
        /// CheckOutNotification here and CheckInNotification below capitalise their second word,
        /// unlike the constant identifiers.
        /// </summary>
        public const string CheckoutNotification = "CheckOutNotification";
        public const string UploadStartNotification = "UploadStartNotification";
        public const string UploadInProgressNotification = "UploadInProgressNotification";
        public const string UploadSuccessfulNotification = "UploadSuccessfulNotification";
        public const string UploadingNotificationMode = "UploadingNotificationMode";
        public const string CheckinNotification = "CheckInNotification";

        public const string ShowComputerOption = "ShowComputerOption";

        /// <summary>
        /// The stored name is only WasLaunched, without the Server prefix of the identifier.
        /// </summary>
        public const string ServerWasLaunched = "WasLaunched";

        /// <summary>
        /// The stored name starts with a lower-case letter, unlike the identifier.
        /// </summary>
        public const string UseMapi = "useMapi";

        public const string DocIDLocation = "DocIDLocation";
    }
}
