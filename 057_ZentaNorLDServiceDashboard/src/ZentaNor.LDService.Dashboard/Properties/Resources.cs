/*
 * Holds the dashboard's fixed English texts as static read-only properties. Each getter returns
 * its literal, so a text is the same for every caller and every UI culture. The Audit_ members
 * come in pairs: a sentence, plus a companion Key member that holds a short identifier for the
 * same event. Members whose text contains {0}, {1} or {2} are composite format strings. They must
 * be filled with string.Format or a similar call with at least that many arguments, because
 * passing fewer throws a FormatException. The other members contain no braces and can be shown as
 * they are.
 */
namespace ZentaNor.LDService.Dashboard.Properties
{
    /// <summary>
    /// The dashboard's strings (its Resources.resx is not in the sources): messages, captions and audit events.
    /// </summary>
    public static class Resources
    {
        public static string AllHostsAlreadyInUse => "All hosts are already in use.";

        /// <summary>
        /// The sentence for this event; Audit_AccessAdministratorAccessPageKey below holds the
        /// identifier that goes with it.
        /// </summary>
        public static string Audit_AccessAdministratorAccessPage => "Accessed the administrator access page.";

        /// <summary>
        /// Each Key text equals its member name without the Audit_ prefix and the Key suffix, and
        /// every pair in this file follows that rule.
        /// </summary>
        public static string Audit_AccessAdministratorAccessPageKey => "AccessAdministratorAccessPage";

        /// <summary>
        /// Takes two arguments: string.Format with "Finance" and "NG-AB12CD34" gives "Accessed the
        /// dashboard page of the cabinet 'Finance' (NG-AB12CD34)."
        /// </summary>
        public static string Audit_AccessCabinetDashboardPage => "Accessed the dashboard page of the cabinet '{0}' ({1}).";

        public static string Audit_AccessCabinetDashboardPageKey => "AccessCabinetDashboardPage";

        public static string Audit_AccessCabinetsSettingsPage => "Accessed the cabinets settings page.";

        public static string Audit_AccessCabinetsSettingsPageKey => "AccessCabinetsSettingsPage";

        public static string Audit_AccessDashboardPage => "Accessed the dashboard page.";

        public static string Audit_AccessDashboardPageKey => "AccessDashboardPage";

        public static string Audit_AccessGlobalFilteringPage => "Accessed the global filtering page.";

        public static string Audit_AccessGlobalFilteringPageKey => "AccessGlobalFilteringPage";

        public static string Audit_AccessGlobalStorageLocationPage => "Accessed the global storage location page.";

        public static string Audit_AccessGlobalStorageLocationPageKey => "AccessGlobalStorageLocationPage";

        public static string Audit_AccessLogRetentionPolicyPage => "Accessed the log retention policy page.";

        public static string Audit_AccessLogRetentionPolicyPageKey => "AccessLogRetentionPolicyPage";

        public static string Audit_AccessMaintenancePage => "Accessed the maintenance page.";

        public static string Audit_AccessMaintenancePageKey => "AccessMaintenancePage";

        public static string Audit_AccessNetworkConfigurationPage => "Accessed the network configuration page.";

        public static string Audit_AccessNetworkConfigurationPageKey => "AccessNetworkConfigurationPage";

        public static string Audit_AccessSmtpConfigurationPage => "Accessed the SMTP configuration page.";

        public static string Audit_AccessSmtpConfigurationPageKey => "AccessSmtpConfigurationPage";

        public static string Audit_AccessSyncFrequencyPage => "Accessed the synchronization frequency page.";

        public static string Audit_AccessSyncFrequencyPageKey => "AccessSyncFrequencyPage";

        public static string Audit_AccessZentaNorAuthenticationPage => "Accessed the ZentaNor authentication page.";

        public static string Audit_AccessZentaNorAuthenticationPageKey => "AccessZentaNorAuthenticationPage";

        /// <summary>
        /// The only audit pair here that records an action rather than a page visit.
        /// </summary>
        public static string Audit_SendTestEmail => "Sent a test e-mail.";

        public static string Audit_SendTestEmailKey => "SendTestEmail";

        /// <summary>
        /// Takes two arguments; {1} follows the colon, so it carries the reason text after the
        /// quoted cabinet.
        /// </summary>
        public static string CannotAddCabinetWithId => "Cannot add the cabinet '{0}': {1}";

        public static string CannotChangeSynchronizationFrequencySettings => "Cannot change the synchronization frequency settings.";

        public static string CannotSaveGlobalFiltering => "Cannot save the global filtering settings.";

        public static string CannotSaveProxySettings => "Cannot save the proxy settings.";

        public static string CannotUpdateLogRetentionPolicy => "Cannot update the log retention policy.";

        public static string CannotUpdateSmtpSettings => "Cannot update the SMTP settings.";

        public static string CredentialsIsAboutToExpireTitle => "The credentials are about to expire.";

        public static string CredentialsIsInvalidOrExpiredForCabinetTitle => "The credentials of this cabinet are invalid or expired.";

        public static string CredentialsIsInvalidOrExpiredTitle => "The credentials are invalid or expired.";

        public static string CsrfTokenNotValid => "The CSRF token is not valid.";

        /// <summary>
        /// Takes one argument, placed inside the quotes.
        /// </summary>
        public static string FailedToRenderErrorStatusCode => "Failed to render the error page '{0}'.";

        public static string GlobalFilteringIsSaved => "The global filtering settings are saved.";

        public static string LastSyncCaption => "Last sync";

        /// <summary>
        /// Takes a count: with 3 it reads "Pausing (3 queued items)". Without a format provider,
        /// the number is written in the current culture.
        /// </summary>
        public static string PausingWithQueuedItemsCountFormat => "Pausing ({0} queued items)";

        public static string ProxySettingsAreSaved => "The proxy settings are saved.";

        public static string SettingsCabinetAddedSuccessfully => "The cabinet is added.";

        public static string SettingsCabinetCannotRemoveSuccessfully => "Cannot remove the cabinet.";

        public static string SettingsCabinetCannotUpdateSuccessfully => "Cannot update the cabinet.";

        public static string SettingsCabinetRemovedSuccessfully => "The cabinet is removed.";

        public static string SettingsCabinetUpdatedSuccessfully => "The cabinet is updated.";

        public static string SettingsCredentialsAddedSuccessfully => "The credentials are added.";

        public static string SettingsCredentialsCahngedSuccessfully => "The credentials are changed.";

        public static string SettingsCredentialsFailedToAdd => "Failed to add the credentials.";

        public static string SettingsCredentialsRemovedSuccessfully => "The credentials are removed.";

        /// <summary>
        /// Takes one argument, the id, shown in quotes.
        /// </summary>
        public static string SettingsModule_CannotFindUserOrGroupWithId => "Cannot find a user or group with id '{0}'.";

        public static string SettingsModule_CannotUpdateSyncFrequency => "Cannot update the synchronization frequency.";

        public static string SettingsModule_Fail_Add_Access_User_Message => "Cannot add the user or group.";

        public static string SettingsModule_LogRetentionPolicyUpdated => "The log retention policy is updated.";

        /// <summary>
        /// Takes three arguments in this order: workers, required connections, allowed connections.
        /// With 8, 16 and 10 it reads "With 8 workers the database connection pool should allow at
        /// least 16 connections; it allows 10."
        /// </summary>
        public static string SettingsModule_MaxThreadsAndMaxPoolSize => "With {0} workers the database connection pool should allow at least {1} connections; it allows {2}.";

        public static string SettingsModule_SMTP_Incorrect_Input_Data => "The SMTP settings are not valid.";

        public static string SettingsModule_SMTP_Test_Fail_Exception_Message => "The test e-mail could not be sent.";

        /// <summary>
        /// Same text as the member above, but the two are separate, so editing one leaves the other
        /// unchanged.
        /// </summary>
        public static string SettingsModule_SMTP_Test_Fail_Message => "The test e-mail could not be sent.";

        public static string SettingsModule_SMTP_Test_Success_Message => "The test e-mail is sent.";

        public static string SettingsModule_SetWorkersCountFromFormParameters_WorkersCountExceedAllowedRange => "The number of workers is out of the allowed range.";

        public static string SettingsModule_SmtpSettingsUpdated => "The SMTP settings are updated.";

        /// <summary>
        /// Takes one argument, the location, shown in quotes.
        /// </summary>
        public static string SettingsModule_StorageLocation_DidNotSet => "Cannot set the storage location '{0}'.";

        public static string SettingsModule_StorageLocation_WasSet => "The storage location is set.";

        public static string SettingsModule_SyncFrequencyUpdateSuccessfully => "The synchronization frequency is updated.";

        /// <summary>
        /// Takes two arguments: {0} is a word placed before the quoted {1}. With "group" and
        /// "Finance" it reads "The group 'Finance' is given access."
        /// </summary>
        public static string SettingsUserAccessAddedSuccessfully => "The {0} '{1}' is given access.";

        /// <summary>
        /// Takes one argument, shown in quotes.
        /// </summary>
        public static string SettingsUserAccessRemovedSuccessfully => "The access of '{0}' is removed.";

        /// <summary>
        /// Each of the three credentials messages from here on takes one quoted argument.
        /// </summary>
        public static string Settings_CannotAddCredentials => "Cannot add credentials for the host '{0}'.";

        public static string Settings_CannotChangeCredentials => "Cannot change the credentials '{0}'.";

        public static string Settings_CannotRemoveCredentials => "Cannot remove the credentials '{0}'.";

        public static string SyncStartedCaption => "Sync started";

        /// <summary>
        /// Takes one argument, the credentials, shown in quotes.
        /// </summary>
        public static string TheUserWithIdIsNotACabinetAdministrator => "The user of the credentials '{0}' is not an administrator of the cabinet.";
    }
}
