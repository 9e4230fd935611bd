// The Outlook add-in's string table (its Resources.resx was not in the sources): the keys the add-in reads, in English.
namespace ZentaNor.Client.OutlookAddIn.Properties
{
    using System.Globalization;

    internal class Resources
    {
        internal static CultureInfo Culture { get; set; }

        internal static string EmailLimitExceeded => "The e-mail cannot be saved: it is larger than the upload limit of {0} MB.";
        internal static string FiledLocationFormat => "{0} ({1})";
        internal static string FolderViewPanelHeader => "Folder View";
        internal static string MessageFileNameFormatString => "{0}.msg";
        internal static string MessageSenderFormatString => "From: {0}";
        internal static string MessageSentOnFormatString => "Sent: {0}";
        internal static string NoCabinetsWithWorkspacesAndSuggestedLocationsToolTip => "No cabinet with workspaces or suggested locations is available.";
        internal static string NoConnectionToExhangeServerToolTip => "There is no connection to the Exchange server.";
        internal static string NoEmailIsSelectedCaption => "No e-mail is selected";
        internal static string NoEmailIsSelectedToolTip => "Select an e-mail to see its suggested locations.";
        internal static string NoSuggestionsLocationsFomat => "No suggested locations for {0}";
        internal static string NonAuthenticatedToolTip => "Sign in to ZentaNor to see suggested locations.";
        internal static string OutlookCommunicationError => "Outlook did not answer. Please try again.";
        internal static string PathUnavailableToolTip => "Path unavailable";
        internal static string ReadingPanePanelHeader => "Reading Pane";
        internal static string RecentSuggestiveLocationSuperTip => "Save to {0}";
        internal static string SelectWorkspaceButtonCaption => "Select Workspace";
        internal static string SelectWorkspaceButtonToolTip => "Select a workspace to save the e-mail to.";
        internal static string SuggestedLocationNotFound => "The suggested location was not found.";
        internal static string ZentaNorGroupName => "ZentaNor";
    }
}
