/*
 * Reads the machine's total visible memory through WMI's Win32_OperatingSystem class and returns
 * it as a gigabyte string.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Linq;
    using System.Management;
    using Splunk.Models;

    public abstract class RamInformation
    {
        public static RAM GetInfo()
        {
            var ram = new RAM();
            var query = string.Concat("select * from Win32_OperatingSystem");
            var searcher = new ManagementObjectSearcher(query);
            foreach (ManagementObject item in searcher.Get().OfType<ManagementObject>())
            {
                // The value is in kilobytes; dividing by 1048576 gives gigabytes, e.g. 16777216
                // gives "16". If several objects are returned the last one wins, and if none are
                // returned Capacity stays unset.
                var result = Math.Round(Convert.ToDouble(item["TotalVisibleMemorySize"]) / 1048576, 2);
                ram.Capacity = $"{result}";
            }
            return ram;
        }
    }
}
