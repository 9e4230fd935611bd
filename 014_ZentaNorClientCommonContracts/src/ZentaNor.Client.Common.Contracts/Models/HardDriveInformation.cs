/*
 * Lists the machine's disk drives through a WMI query on Win32_DiskDrive. The list is built once,
 * on the first read of Info, and reused after that.
 */
using ZentaNor.Client.Common.Contracts.Models.Splunk.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Provides information about the local hard drives.
    /// </summary>
    public abstract class HardDriveInformation
    {
        
        public static List<HDD> Info => info.Value;

        /// <summary>
        /// Lazy defers the WMI query until Info is first read. Its default mode lets only one
        /// thread run GetInfo.
        /// </summary>
        private static Lazy<List<HDD>> info = new Lazy<List<HDD>>(GetInfo);

        private static List<HDD> GetInfo()
        {
            var result = new List<HDD>();

            
            var Search = new ManagementObjectSearcher("select * from Win32_DiskDrive");

            foreach (ManagementObject instance in Search.Get().OfType<ManagementObject>())
            {
                var info = new HDD();
                // Size is in bytes, and dividing by 1073741824 (2^30) gives whole gibibytes,
                // truncated: 500107862016 bytes gives 465. If Size is null, Capacity is left
                // unset.
                if (instance["Size"] != null)
                    info.Capacity = ((long.Parse(instance["Size"].ToString()))/1073741824).ToString();
                info.Name = instance["Model"].ToString();
                result.Add(info);
            }
            return result;
        }
    }
}
