/*
 * Describes one drive by name and capacity, both held as strings.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk.Models
{
    public class HDD
    {
        public string Capacity { get; set; }

        public string Name { get; set; }
    }
}
