// The Outlook add-in's string table (its Resources.resx was not in the sources): the keys the add-in reads, in English.
namespace ZentaNor.Client.OutlookAddIn.Properties
{
    using System.Globalization;

    /// <summary>
    /// Each property returns fixed English text. The getters never read Culture, so setting it
    /// changes none of the returned strings.
    /// </summary>
    internal class Resources
    {
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// {0} takes the limit in megabytes; formatted with 25, the text ends "upload limit of 25
        /// MB.".
        /// </summary>
        internal static string EmailLimitExceeded => "The e-mail cannot be saved: it is larger than the upload limit of {0} MB.";
        /// <summary>
        /// {0} is the e-mail and {1} the reason it failed.
        /// </summary>
        internal static string EmailWarning => "The e-mail {0} could not be saved, and its empty record could not be removed: {1}";
        /// <summary>
        /// Joined as BeforeDuplicateLinkText, DuplicateLinkText, AfterDuplicateLinkText, the three
        /// read "See the filed copy.", with the middle part as the link text.
        /// </summary>
        internal static string OutlookAddIn_AfterDuplicateLinkText => ".";
        internal static string OutlookAddIn_BeforeDuplicateLinkText => "See ";
        /// <summary>
        /// {0} is who filed the e-mail and {1} when.
        /// </summary>
        internal static string OutlookAddIn_DuplicateErrorMessageFormat => "This e-mail was already filed by {0} on {1}.";
        internal static string OutlookAddIn_DuplicateLinkText => "the filed copy";
        internal static string OutlookAddIn_FailedToSaveMessage => "The item could not be saved.";
        internal static string OutlookAddIn_InternalOutlookErrorMessage => "Outlook could not give the item out.";
        /// <summary>
        /// Same text as NoConnectionToExhangeServerToolTip; changing one does not change the other.
        /// </summary>
        internal static string OutlookAddIn_NoConnectionToExhangeServerError => "There is no connection to the Exchange server.";
        internal static string OutlookAddIn_NoExtensionMessage => "The item has no file extension.";
        internal static string OutlookAddIn_NoInternetMessage => "There is no internet connection.";
        internal static string OutlookAddIn_NoRelevantData => "The item holds no data to save.";
        internal static string OutlookAddIn_SaveCanceledMessage => "The save was canceled.";
        internal static string OutlookAddIn_ServerErrorMessage => "The server could not save the item.";
        internal static string OutlookAddIn_UnauthenticatedMessage => "Sign in to ZentaNor to save the item.";
        /// <summary>
        /// Formatted with "A" and "B" it gives "A (B)".
        /// </summary>
        internal static string FiledLocationFormat => "{0} ({1})";
        internal static string FolderViewPanelHeader => "Folder View";
        /// <summary>
        /// Formatted with "Minutes" it gives "Minutes.msg".
        /// </summary>
        internal static string MessageFileNameFormatString => "{0}.msg";
        internal static string MessageSenderFormatString => "From: {0}";
        internal static string MessageSentOnFormatString => "Sent: {0}";
        internal static string NoCabinetsWithWorkspacesAndSuggestedLocationsToolTip => "No cabinet with workspaces or suggested locations is available.";
        internal static string NoConnectionToExhangeServerToolTip => "There is no connection to the Exchange server.";
        internal static string NoEmailIsSelectedCaption => "No e-mail is selected";
        internal static string NoEmailIsSelectedToolTip => "Select an e-mail to see its suggested locations.";
        /// <summary>
        /// {0} names what has no suggested locations.
        /// </summary>
        internal static string NoSuggestionsLocationsFomat => "No suggested locations for {0}";
        internal static string NonAuthenticatedToolTip => "Sign in to ZentaNor to see suggested locations.";
        internal static string OutlookCommunicationError => "Outlook did not answer. Please try again.";
        internal static string PathUnavailableToolTip => "Path unavailable";
        internal static string ReadingPanePanelHeader => "Reading Pane";
        /// <summary>
        /// {0} is the location, giving for example "Save to Reports".
        /// </summary>
        internal static string RecentSuggestiveLocationSuperTip => "Save to {0}";
        internal static string SelectWorkspaceButtonCaption => "Select Workspace";
        internal static string SelectWorkspaceButtonToolTip => "Select a workspace to save the e-mail to.";
        internal static string SuggestedLocationNotFound => "The suggested location was not found.";
        internal static string ZentaNorGroupName => "ZentaNor";
    }
}
