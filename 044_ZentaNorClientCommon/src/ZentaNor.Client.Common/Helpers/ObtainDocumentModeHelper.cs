/*
 * Extension predicates that sort ObtainDocumentMode values into groups by comparing them with
 * fixed enum members.
 */
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;

namespace ZentaNor.Client.Common.Helpers
{
    public static class ObtainDocumentModeHelper
    {
        /// <summary>
        /// True only for ObtainNdAttachments and ObtainNdAttachmentsCopyOnly; none of the
        /// AndCopyToAttachmentsFolder modes count here.
        /// </summary>
        public static bool IsAttachmentMode(this ObtainDocumentMode value)
        {
            return value == ObtainDocumentMode.ObtainNdAttachments || value == ObtainDocumentMode.ObtainNdAttachmentsCopyOnly;
        }

        /// <summary>
        /// Covers three modes: ObtainNdAttachmentsAndCopyToAttachmentsFolder plus the Rest and
        /// OnlyRest variants accepted by IsObtainNdAttachmentModeWithCopyingToAttachmentsFolder.
        /// </summary>
        public static bool IsObtainNdAttachmentMode(this ObtainDocumentMode value)
        {
            return value == ObtainDocumentMode.ObtainNdAttachmentsAndCopyToAttachmentsFolder || IsObtainNdAttachmentModeWithCopyingToAttachmentsFolder(value);
        }

        public static bool IsObtainNdAttachmentModeWithCopyingToAttachmentsFolder(this ObtainDocumentMode value)
        {
            return value == ObtainDocumentMode.ObtainNdAttachmentsAndCopyToAttachmentsFolderOnlyRest || value == ObtainDocumentMode.ObtainNdAttachmentsAndCopyToAttachmentsFolderRest;
        }
    }
}
