/*
 * Contract for confirming which document version may be attached or opened. Flags choose which
 * warnings apply, such as a non-official version, a checked-out document or a DLP attach rule. The
 * attachment methods return VersionData, and the opening method returns an optional version
 * number.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Infrastructure;

namespace ZentaNor.Client.Common.Contracts
{
    public interface IDocumentActualityOfContentConfirmationHelper
    {
        /// <summary>
        /// Works on a specific version given by number, label and extension. The two optional flags
        /// default to not checking for deletion and to assuming a local copy exists.
        /// </summary>
        VersionData ConfirmDocumentAttachmentContent(string documentId,
                                                     string documentName,
                                                     int? versionNumber,
                                                     string versionLabel,
                                                     string versionExtension,
                                                     bool warnIfNotOfficialVersion,
                                                     bool warnIfDocumentIsCheckedOut,
                                                     bool warnDLPAttachDocumentRule,
                                                     bool checkDocumentOrVersionIsDeleted = false,
                                                     bool localCopyExists = true);
        /// <summary>
        /// Targets the official version, so it takes no version number, label, extension or
        /// non-official warning flag; the optional flags have the same defaults as above.
        /// </summary>
        VersionData ConfirmOfficialVersionAttachmentContent(string documentId,
                                                            string documentName,
                                                            bool warnIfDocumentIsCheckedOut,
                                                            bool warnDLPAttachDocumentRule,
                                                            bool checkDocumentOrVersionIsDeleted = false,
                                                            bool localCopyExists = true);
        int? ConfirmDocumentVersionForOpening(string documentId,
            string documentName,
            int? versionNumber,
            string versionLabel,
            string versionExtension,
            bool warnIfNotOfficialVersion,
            bool checkDocumentOrVersionIsDeleted = false);
    }
}
