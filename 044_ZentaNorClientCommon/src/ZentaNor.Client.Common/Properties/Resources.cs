// The client's strings (Visual Studio's Resources.resx, written out as a plain class): the keys that the client, the
// add-ins and the dialogs read.
using System.Globalization;

namespace ZentaNor.Client.Common.Properties
{
    /// <summary>
    /// Each string is a fixed English literal returned by a static property, and Culture changes
    /// none of them. Strings with {0} or {1} are meant for string.Format, so a literal brace added
    /// to one of them must be doubled as {{ or }}, and passing too few arguments makes
    /// string.Format throw FormatException.
    /// </summary>
    public class Resources
    {
        /// <summary>
        /// Internal, so code outside the assembly cannot create an instance; no instance is needed,
        /// because all the members are static.
        /// </summary>
        internal Resources()
        {
        }

        /// <summary>
        /// Can be set from anywhere, but none of the properties below reads it.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// One placeholder: string.Format(AlreadyOpenedAttachmentError, "a.pdf") gives "The
        /// attachment 'a.pdf' is already opened."
        /// </summary>
        public static string AlreadyOpenedAttachmentError => "The attachment '{0}' is already opened.";
        /// <summary>
        /// Two placeholders, version first and then name: string.Format(AlreadyOpenedError, 3,
        /// "Plan.docx") gives "Version 3 of 'Plan.docx' is already opened."; swapping the arguments
        /// swaps them in the text.
        /// </summary>
        public static string AlreadyOpenedError => "Version {0} of '{1}' is already opened.";
        /// <summary>
        /// With "Memo" as {0}, the first sentence reads "Another user has updated the document
        /// 'Memo'."
        /// </summary>
        public static string AnotherUserHasUpdatedDocument => "Another user has updated the document '{0}'. Your changes were saved as a new unofficial version.";
        public static string ApiVersionIssue => "The ZentaNor server does not support this operation.";
        public static string CabinetContainerLabel => "Cabinet";
        public static string CheckAutoUpdateReturnedError => "Checking for updates failed.";
        public static string CollaborationSpaceContainerLabel => "Collaboration space";
        public static string CollaborationSpacesTitle => "Collaboration Spaces";
        /// <summary>
        /// {0} takes the issue text; leaving out the argument makes string.Format throw.
        /// </summary>
        public static string ConnectionIssueLogItem => "Connection issue: {0}";
        public static string ConnectionIssueWithProfileUpdateAttributes => "The profile attributes could not be updated because of a connection issue.";
        /// <summary>
        /// Takes no arguments, like the other validation texts that have no braces.
        /// </summary>
        public static string ContainsPuntuation => "The value must not contain punctuation.";
        public static string CreatedByColumnCaption => "Created By";
        public static string CurrentVersionCustomColumnCaption => "Current Version";
        public static string DateModifiedCustomColumnCaption => "Date Modified";
        public static string DateModifiedOrEmailDateCustomColumnCaption => "Date Modified / Email Date";
        /// <summary>
        /// DialogCaption and DialogTitle hold the same text but are separate keys, so changing one
        /// leaves the other as it is.
        /// </summary>
        public static string DialogCaption => "ZentaNor";
        public static string DialogTitle => "ZentaNor";
        public static string DocumentIdColumnCaption => "Document ID";
        public static string DocumentReadOnly => "The document is read-only.";
        /// <summary>
        /// Same text as DownloadAllLinkText below; the two keys change independently.
        /// </summary>
        public static string DownloadAllLinkPlainText => "Download all";
        public static string DownloadAllLinkText => "Download all";
        public static string DownloadLinkText => "Download";
        public static string EmailFromColumnCaption => "From";
        public static string EmailToColumnCaption => "To";
        public static string EmptyField => "The field is required.";
        public static string EntityNotFoundMessage => "The item was not found on the server.";
        public static string ErrorMessageBoxCaption => "Error";
        /// <summary>
        /// The key names two HTTP statuses, but the text itself mentions neither.
        /// </summary>
        public static string ErrorMessageFor302And500HttpStatuses => "The ZentaNor server could not complete the request. Please try again later.";
        public static string ErrorMessageForErrorWhileDocumentOpening => "An error occurred while opening the document.";
        public static string FavoriteWorkspacesTitle => "Favorite Workspaces";
        public static string FileExtensionsIsUnsupportedUploadErrorMessage => "Files of this type cannot be uploaded.";
        public static string FileNotExistsUploadErrorMessage => "The file does not exist.";
        public static string FileTooBigUploadErrorMessage => "The file is too big to upload.";
        public static string FileUploadGeneralError => "The file could not be uploaded.";
        public static string FilterContainerLabel => "Filter";
        public static string FolderContainerLabel => "Folder";
        public static string FolderTitle => "Folders";
        public static string GoToLinkText => "Go to";
        public static string GoToListText => "Go to list";
        /// <summary>
        /// A width in percent rather than a sentence; it is returned as the text 20%.
        /// </summary>
        public static string GotoSectionWidth => "20%";
        public static string HomeUrl => "home";
        public static string ImportedByColumnCaption => "Imported By";
        public static string InvalidFileCabinet => "Select a valid location.";
        public static string InvalidFileDirectory => "Select a valid folder.";
        public static string InvalidFileName => "The name contains characters that are not allowed.";
        public static string InvalidLookupValue => "The value is not in the lookup list.";
        public static string InvalidNumeric => "The value must be a number.";
        public static string InvalidVersionName => "The version name contains characters that are not allowed.";
        /// <summary>
        /// {0} is formatted with the current culture unless a format provider is passed, so a
        /// DateTime argument shows in that culture's date pattern.
        /// </summary>
        public static string LinksExpireFormat => "Links expire on {0}";
        /// <summary>
        /// This and the next two texts take one number, the limit: with 255 this one ends "must not
        /// be longer than 255 characters."
        /// </summary>
        public static string LongFileNameWithExtension => "The name with its extension must not be longer than {0} characters.";
        public static string LongValue => "The value must not be longer than {0} characters.";
        public static string LongVersionNameWithExtension => "The version name must not be longer than {0} characters.";
        /// <summary>
        /// Pairs with MaxLengthAttachmentNameMessageForOneCharacter, which fixes the count at 1 and
        /// takes no argument; with 5, this one reads "The name is 5 characters too long."
        /// </summary>
        public static string MaxLengthAttachmentNameMessage => "The name is {0} characters too long.";
        public static string MaxLengthAttachmentNameMessageForOneCharacter => "The name is 1 character too long.";
        public static string NameCustomColumnCaption => "Name";
        public static string NameOrSubjectCustomColumnCaption => "Name / Subject";
        public static string NoAccessToLocation => "You do not have access to this location.";
        public static string NoConnectionToExhangeServerError => "There is no connection to the Exchange server.";
        public static string NoDataAvailable => "No data available";
        /// <summary>
        /// Same text as OutlookErrorNoInternetMessage, but the two are separate keys.
        /// </summary>
        public static string NoInternetMessage => "There is no connection to the ZentaNor server.";
        public static string NotAllItemsInLink => "Not all selected items could be included in the link.";
        /// <summary>
        /// string.Format with "Plan.docx" gives "'Plan.docx' is not the latest or official version.
        /// Your changes were saved as a new version."
        /// </summary>
        public static string NotLastOrOfficialVesionUpload => "'{0}' is not the latest or official version. Your changes were saved as a new version.";
        public static string OfficialVersionCustomColumnCaption => "Official Version";
        /// <summary>
        /// A yes/no question, where most texts here state a fact or give a label.
        /// </summary>
        public static string OfflineConfirmation => "The ZentaNor server cannot be reached. Do you want to work offline?";
        public static string OpenLinkText => "Open";
        public static string OutlookErrorCanceledMessage => "Filing was canceled.";
        public static string OutlookErrorFailedToSaveMessage => "The e-mail could not be saved.";
        public static string OutlookErrorInternalOutlookErrorMessage => "Outlook reported an internal error.";
        public static string OutlookErrorNoExtensionMessage => "The attachment has no file extension.";
        public static string OutlookErrorNoInternetMessage => "There is no connection to the ZentaNor server.";
        public static string OutlookErrorNoRelevantData => "The item has nothing to file.";
        public static string OutlookErrorServerErrorMessage => "The ZentaNor server returned an error.";
        public static string OutlookErrorUnauthenticatedMessage => "You are not signed in to ZentaNor.";
        public static string PathCustomColumnCaption => "Path";
        public static string ReadOnlyMarker => "[Read-Only]";
        public static string RecentProfileTemplateName => "Recent";
        public static string RecentWorkspacesTitle => "Recent Workspaces";
        public static string ReservedFileName => "The name is reserved by the system.";
        /// <summary>
        /// Two placeholders, {0} the macro name and {1} the failure text: "Build" and "Timeout"
        /// give "The macro 'Build' failed: Timeout".
        /// </summary>
        public static string RunMacroError => "The macro '{0}' failed: {1}";
        public static string SavedSearchContainerLabel => "Saved search";
        public static string SecuredByLabel => "Secured by";
        public static string SecuredByZentaNorLabel => "Secured by ZentaNor";
        /// <summary>
        /// These five target-document texts take no arguments.
        /// </summary>
        public static string TargetDocumetCheckoutError => "The target document is checked out.";
        public static string TargetDocumetHoldError => "The target document is on hold.";
        public static string TargetDocumetLockedError => "The target document is locked.";
        public static string TargetDocumetSignedError => "The target document is signed.";
        public static string TargetDocumetVersionLockedError => "The target version is locked.";
        public static string TypeColumnCaption => "Type";
        public static string UnableToModifyAccessMessage => "The access could not be changed.";
        public static string UnableToModifyAccessMessageBecauseOfProfile => "The access is set by the profile and cannot be changed.";
        public static string UnableToModifyContainerAccessMessage => "The access of the container could not be changed.";
        public static string VersionCustomColumnCaption => "Version";
        public static string ViewLinkText => "View";
        public static string WarningTitle => "Warning";
        public static string WorkspaceContainerLabel => "Workspace";
        /// <summary>
        /// Takes no arguments; like every property here, it builds no text at run time.
        /// </summary>
        public static string ZeroBytesFileUploadErrorMessage => "The file is empty.";
    }
}
