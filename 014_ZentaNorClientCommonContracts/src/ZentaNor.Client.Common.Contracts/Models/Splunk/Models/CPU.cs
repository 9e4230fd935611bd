/*
 * Describes one processor: its name and its physical and logical core counts, all as strings.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk.Models
{
    public class CPU
    {
        public string Name { get; set; }

        public string PhysicalCores { get; set; }

        public string LogicalCores { get; set; }
    }
}
