/*
 * Collects hardware details for logging: a list of processors, the memory capacity and a list of
 * hard drives.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    public class UserEnvironmentInfo
    {
        public List<Models.CPU> CPUInformation { get; set; }

        public Models.RAM RAMInformation { get; set; }

        public List<Models.HDD> HardDriveInformation { get; set; }
    }
}
