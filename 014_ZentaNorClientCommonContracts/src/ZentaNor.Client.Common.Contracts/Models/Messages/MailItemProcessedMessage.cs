/*
 * Carries a processed mail item's ID and a list of location strings.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using System.Collections.Generic;

    public class MailItemProcessedMessage
    {
        public string Id { get; set; }

        public List<string> Locaitons { get; set; }
    }
}
