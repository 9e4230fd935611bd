namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Provides access to Outlook's item document specific methods
    /// </summary>
    public interface IOutlookDocumentHelper
    {
        /// <summary>
        /// Builds a default subject and returns a string with it.
        /// </summary>
        /// <param name="document">A target document.</param>
        /// <returns>Default subject for the target document.</returns>
        string GetDefaultSubject(IDocument document);

        /// <summary>
        /// Changes os sets subject to the document.
        /// </summary>
        /// <param name="document">A target document.</param>
        /// <param name="subject">A subject to set.</param>
        void RenameSubject(IDocument document, string subject);
    }
}
