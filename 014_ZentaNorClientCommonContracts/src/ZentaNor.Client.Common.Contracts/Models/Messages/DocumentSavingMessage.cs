/*
 * Adds nothing to DocumentMessageBase; only the type marks a save under way.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentSavingMessage : DocumentMessageBase
    {
    }
}
