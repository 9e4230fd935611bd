/*
 * Declares how outgoing emails are composed from documents: as links, as attachments, or both. It
 * also covers replies to filed emails and plain HTML messages. Only the link variant returns a
 * Task; every other operation here is synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.NdClick.Contracts.Models;
using DateTime = System.DateTime;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IEmailsCreator
{
    /// <summary>
    /// Every parameter after userName is optional and defaults to null or false, so a caller can
    /// pass just the links, host and user name.
    /// </summary>
    Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject = null, List<string> recipients = null, string text = null, bool allowDownloadForSecuredLinks = false, DateTime? expirationDate = null);

    /// <summary>
    /// This overload takes one temporary file with its echo info; the next overload takes a list of
    /// attachment descriptions.
    /// </summary>
    void CreateEmailWithDocumentsAttachments(string tempFilePath, DocumentEchoInfo echoInfo, string userName);

    void CreateEmailWithDocumentsAttachments(
        List<EmailDocumentAttachmentInfo> documentsAttachmentsInfo, string userName);

    void CreateEmailWithDocumentsAttachmentsAndLinks(
        List<EmailDocumentAttachmentInfo> documentsAttachmentsInfo, List<DocumentLinkInfo> documentLinksInfo,
        string hostName, string userName);

    void CreateResponseForEmail(DocumentInfo email, EmailResponseType responseType);

    void CreateEmailWithHtmlBody(string to, string subject, string htmlBody,
        List<EmailAttachment> emailAttachments);

    /// <summary>
    /// The only query here, returning a bool instead of creating anything.
    /// </summary>
    bool CheckIfOutlookPresent();
}
