/*
 * Carries the list of document links that the switch concerns.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using System.Collections.Generic;

    public class SwitchToSecuredLinkOptionsMessage
    {
        public List<DocumentLinkInfo> DocumentLinks { get; set; }
    }
}
