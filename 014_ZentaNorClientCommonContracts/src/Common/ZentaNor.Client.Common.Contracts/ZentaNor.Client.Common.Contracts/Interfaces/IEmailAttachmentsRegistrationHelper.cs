/*
 * Declares how document metadata is registered, read and cleared for a mail item and an attachment
 * name. The mail item is typed as object, so callers are not tied to a particular mail type.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IEmailAttachmentsRegistrationHelper
{
    void RegisterNdDocumentData(
        object mailItem, string attachmentName, EmailNdAttachmentMetaData emailNdAttachmentMetaData);

    /// <summary>
    /// This overload takes a list, so several metadata records can be registered for one attachment
    /// name.
    /// </summary>
    void RegisterNdDocumentData(
        object mailItem, string attachmentName,
        List<EmailNdAttachmentMetaData> emailNdAttachmentDocumentsMetaData);

    void ClearNdDocumentData(object mailItem, string attachmentName);
	
    List<EmailNdAttachmentMetaData> GetNdAttachmentMetaData(object mailItem, string attachmentName);
}
