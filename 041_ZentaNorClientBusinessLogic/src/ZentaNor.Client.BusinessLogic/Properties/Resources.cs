// The strings of the client's business logic (Visual Studio's Resources.resx, written out as a plain class): the keys that
// the echoing, the metadata persistence, the e-mails creator, the backups and the PDF conversion read.
using System.Globalization;

namespace ZentaNor.Client.BusinessLogic.Properties
{
    /// <summary>
    /// Every string is a read-only static property read as Resources.Name; the internal constructor
    /// keeps other assemblies from creating instances.
    /// </summary>
    public class Resources
    {
        internal Resources()
        {
        }

        public static CultureInfo Culture { get; set; }

        public static string ActionIsNotAvailableForMessage => "This action is not available for an e-mail message.";
        /// <summary>
        /// Takes two arguments: {0} is the document and {1} is the reason after the colon;
        /// string.Format with only one argument throws FormatException.
        /// </summary>
        public static string CannotAttachFile => "The document '{0}' could not be attached: {1}";
        public static string CheckInErrorMessage => "The document could not be checked in.";
        public static string CheckInFailedMessage => "Check in failed.";
        public static string CheckinSuccessful => "The document was checked in.";
        public static string CheckoutComment => "Checked out by the ZentaNor client";
        /// <summary>
        /// {0} is the place where the kept copy was written.
        /// </summary>
        public static string CheckoutConflictSaveError => "The document could not be saved: it is checked out by another user. A copy was kept in '{0}'.";
        public static string ConnectionToZentaNorLost => "The connection to ZentaNor was lost.";
        /// <summary>
        /// {0} is the name of the backup that was kept.
        /// </summary>
        public static string ContentNotUploadedMessage => "The content was not uploaded. A backup was kept as '{0}'.";
        public static string DialogCaption => "ZentaNor";
        /// <summary>
        /// {0} is the backup's name, as in ContentNotUploadedMessage.
        /// </summary>
        public static string DocumentForAttachmentIsLockedUploadErrorMessage => "The attachment could not be uploaded because its document is locked. A backup was kept as '{0}'.";
        public static string DownloadAndCheckout => "Downloading and checking out";
        public static string DownloadNotSupportedExtension => "Downloading a file type that cannot be opened here";
        public static string DownloadReadonly => "Downloading read-only";
        public static string DownloadToEmail => "Downloading to attach to an e-mail";
        /// <summary>
        /// {0} is the sender and {1} is the number of documents; the one-document form below takes
        /// the document itself as {1}.
        /// </summary>
        public static string EmailCopySelectedMoreThanOneDocument => "{0} sent you copies of {1} documents";
        public static string EmailCopySelectedOneDocument => "{0} sent you a copy of {1}";
        /// <summary>
        /// {0} is the sender and {1} is what the links point to; the secured-link subject below
        /// uses the same order.
        /// </summary>
        public static string EmailWithDocumentLinksSubjectFormat => "{0} sent you links to {1}";
        public static string EmailWithSecuredLinkSubjectFormat => "{0} sent you a secured link to {1}";
        public static string ErrorMessageFor302And500HttpStatuses => "The ZentaNor server could not serve the request. Please try again later.";
        public static string ErrorMessageForErrorWhileDocumentOpening => "An error occurred while the document was opened.";
        /// <summary>
        /// {0} receives the export time, in whatever format the caller supplies.
        /// </summary>
        public static string ExportDocumentVersionDescriptionFormat => "Exported on {0}";
        public static string FailedDocumentChangesWarning => "Changes could not be saved. Please be sure the item is checked out and not modified by another user or open in another window. After you have received this warning, you may save your work as a new document. If this message appears repeatedly, please contact support.";
        /// <summary>
        /// The four Part strings are lower-case phrases with no period, which fit after the colon
        /// that ends FailedToUpdateMetadataMessage.
        /// </summary>
        public static string FailedToUpdateDocumentNamePart => "document name";
        public static string FailedToUpdateMetadataMessage => "The document was saved, but some of its metadata could not be updated:";
        public static string FailedToUpdateProfileAttributesPart => "profile attributes";
        public static string FailedToUpdateSecurityDataPart => "security";
        public static string FailedToUpdateVersionInfoPart => "version information";
        public static string FileNotFoundError => "The file was not found.";
        public static string InvalidFileCabinet => "The document cannot be filed in this cabinet.";
        public static string NoInternetMessage => "There is no connection to the Internet.";
        /// <summary>
        /// {0} is the approver and {1} is the date; NotificationSigned uses the same order.
        /// </summary>
        public static string NotificationApproved => "The document was approved by {0} on {1}.";
        public static string NotificationDocumentLocked => "The document is locked.";
        /// <summary>
        /// {0} is the document's name.
        /// </summary>
        public static string NotificationLitigationHold => "The document '{0}' is on litigation hold.";
        public static string NotificationLocked => "The version is locked.";
        public static string NotificationNoLongerCheckout => "The document is no longer checked out to you.";
        public static string NotificationSigned => "The document was signed by {0} on {1}.";
        public static string OutlookApplicationIsBusy => "Outlook is busy. Please close its open dialogs and try again.";
        public static string OutlookIsNotInstalledMessage => "Outlook is not installed.";
        public static string RenamingContainerFailedMessage => "The folder could not be renamed.";
        public static string RenamingContainerFailedNoPermissionsMessage => "The folder could not be renamed: you have no permission to rename it.";
        /// <summary>
        /// The text is the same as RenamingFailedShortMessage, but kept under a separate key for
        /// folders, so either can change alone.
        /// </summary>
        public static string RenamingContainerFailedShortMessage => "Renaming failed.";
        public static string RenamingFailedArchivedCabinetMessage => "The document could not be renamed: its cabinet is archived.";
        public static string RenamingFailedContainerNotFoundMessage => "The folder was not found on the server.";
        public static string RenamingFailedDocumentNotFoundMessage => "The document was not found on the server.";
        public static string RenamingFailedDocumentOnHoldMessage => "The document could not be renamed: it is on hold.";
        public static string RenamingFailedLockedDocumentMessage => "The document could not be renamed: it is locked.";
        public static string RenamingFailedMessage => "The document could not be renamed.";
        public static string RenamingFailedNoPermissionsMessage => "The document could not be renamed: you have no permission to edit it.";
        public static string RenamingFailedShortMessage => "Renaming failed.";
        /// <summary>
        /// {0} is the item that could not be saved.
        /// </summary>
        public static string SaveError => "'{0}' could not be saved to ZentaNor.";
        /// <summary>
        /// {0} is where the e-mail was being saved from.
        /// </summary>
        public static string SaveErrorOutlook => "The e-mail could not be saved to ZentaNor from '{0}'.";
        /// <summary>
        /// {0} is the file's name; the text ends in a question, so it asks for a yes or no answer.
        /// </summary>
        public static string TrackChangesConfirmationTextFormat => "'{0}' holds tracked changes. They are shown in the PDF. Continue?";
        public static string UnknownFillingLocation => "The filing location is unknown.";
    }
}
