/*
 * Queries WMI's Win32_Processor class and turns each returned processor object into a CPU record
 * holding its name and its physical and logical core counts as strings, so there is one list entry
 * per processor object.
 */
using ZentaNor.Client.Common.Contracts.Models.Splunk.Models;
using System.Collections.Generic;
using System.Management;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class CPUInformation
    {
        public static List<CPU> GetInfo()
        {
            List<CPU> collection = new List<CPU>();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Processor");

            foreach (var item in searcher.Get())
            {
                CPU cpuInfo = new CPU();
                cpuInfo.Name = item.Properties["Name"].Value.ToString();
                // The core counts use ?. so a missing WMI value leaves the property null instead
                // of throwing.
                cpuInfo.PhysicalCores = item.Properties["NumberOfCores"].Value?.ToString();
                cpuInfo.LogicalCores = item.Properties["NumberOfLogicalProcessors"].Value?.ToString();

                collection.Add(cpuInfo);
            }

            return collection;
        }
    }
}
