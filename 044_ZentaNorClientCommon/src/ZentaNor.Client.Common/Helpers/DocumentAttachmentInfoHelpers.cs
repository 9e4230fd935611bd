/*
 * Extension methods that map two attachment descriptions, a stored item and an echoed one, onto
 * the shared DocumentAttachmentInfo model. Each returns null for null input.
 */
using System;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Helpers
{
    public static class DocumentAttachmentInfoHelpers
    {
        public static DocumentAttachmentInfo ToExtensibilityDocumentAttachmentInfo(this StorageItemAttacmentInfo documentAttachmentInfo)
        {
            if (documentAttachmentInfo == null)
            {
                return null;
            }

            // Reads AttachmentItem and StorageItem without checks, so both must be set on a
            // non-null input.
            return new DocumentAttachmentInfo
            {
                AttachmentType = documentAttachmentInfo.AttachmentItem.Type,
                Description = documentAttachmentInfo.AttachmentItem.Description,
                Name = documentAttachmentInfo.FileName,
                DocumentId = documentAttachmentInfo.StorageItem.Identifier
            };
        }

        public static DocumentAttachmentInfo ToExtensibilityDocumentAttachmentInfo(this DocumentAttachmentEchoInfo documentAttachmentEchoInfo)
        {
            if (documentAttachmentEchoInfo == null)
            {
                return null;
            }

            return new DocumentAttachmentInfo
            {
                AttachmentType = documentAttachmentEchoInfo.AttachmentType,
                Description = documentAttachmentEchoInfo.Description,
                Name = documentAttachmentEchoInfo.Name + "." + documentAttachmentEchoInfo.Extension,
                DocumentId = documentAttachmentEchoInfo.DocumentId
            };
        }
    }
}
