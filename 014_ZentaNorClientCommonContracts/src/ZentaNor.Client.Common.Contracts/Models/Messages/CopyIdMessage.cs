/*
 * Reports a copy-ID outcome: whether it succeeded, was a container, or covered several IDs.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class CopyIdMessage
    {
        public bool IsSuccessful { get; set; }

        public bool IsContainerId { get; set; }

        public bool IsMultiIds { get; set; }
    }
}
