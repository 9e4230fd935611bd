/*
 * Forwards subject reads and renames to documents that implement IRenamableOutlookDocument; for
 * any other document, including null, GetDefaultSubject returns an empty string and RenameSubject
 * does nothing.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
    public class OutlookDocumentHelper : IOutlookDocumentHelper
    {
        public string GetDefaultSubject(IDocument document)
        {
            // The pattern match both tests and casts, so no separate null check is needed.
            if (!(document is IRenamableOutlookDocument renamableOutlookDocument))
            {
                return string.Empty;
            }

            return renamableOutlookDocument.GetDefaultSubject();
        }

        public void RenameSubject(IDocument document, string subject)
        {
            if (!(document is IRenamableOutlookDocument renamableOutlookDocument))
            {
                return;
            }

            renamableOutlookDocument.RenameSubject(subject);
        }
    }
}
