/*
 * Reports a get-link outcome: whether it succeeded, whether it was a container, and whether it was
 * a multi-document link.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class GetLinkMessage
    {
        public bool IsSuccessful { get; set; }

        public bool IsContainerId { get; set; }

        public bool IsMultiDocumentLink { get; set; }
    }
}
