/*
 * Holds a memory capacity, stored as a string.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk.Models
{
    public class RAM
    {
        public string Capacity { get; set; }

    }
}
