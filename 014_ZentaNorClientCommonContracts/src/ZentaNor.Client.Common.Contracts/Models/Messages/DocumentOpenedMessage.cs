/*
 * Adds nothing to DocumentMessageBase; only the type marks an opened document.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using ZentaNor.Client.Common.Contracts.Models.COM;

    public class DocumentOpenedMessage : DocumentMessageBase
    {
    }
}
