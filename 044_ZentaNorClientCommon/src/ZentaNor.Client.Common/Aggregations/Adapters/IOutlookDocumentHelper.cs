/*
 * Gets a default subject for an IDocument and sets a new one.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IOutlookDocumentHelper
    {
        string GetDefaultSubject(IDocument document);

        void RenameSubject(IDocument document, string subject);
    }
}
