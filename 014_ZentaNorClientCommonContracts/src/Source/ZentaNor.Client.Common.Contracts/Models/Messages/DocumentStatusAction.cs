/*
 * Tells whether a document status is shown or hidden.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public enum DocumentStatusAction
    {
        Show,
        Hide,
    }
}
