/*
 * Builds an attachment name string from a pattern together with a document name, document id,
 * version label and version name.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IEmailAttachmentHelper
    {
        string GetAttachmentName(string pattern, string docName, string documentId, string versionLabel, string versionName);
    }

}
