using System.Management;
using System;
using ZentaNor.Client.Common.Contracts.Models.Splunk.Models;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class RAMInformation
    {
        public static RAM GetInfo()
        {
            RAM info = new RAM();

            //Create ObjectQuery instance for WMI Query
            
            ObjectQuery objectQuery =  new ObjectQuery("select * from Win32_OperatingSystem");

            //Create ManagementObjectSearcher
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(objectQuery);

            //Get Collection of Results searched by SearchObject
            ManagementObjectCollection objCollection = objSearcher.Get();

            // If the query returns several rows, the last one's value is kept; if none, Capacity
            // stays unset.
            foreach (ManagementObject obj in objCollection)
            {
                //Get Total Visible Memory Size in KB and convert in GB
                double total_Visible_Memory_Size = Math.Round((Convert.ToDouble(obj["TotalVisibleMemorySize"]) / 1048576), 2);

                // Capacity is in GB rounded to two places, e.g. 16777216 KB gives "16"; formatting
                // follows the current culture.
                info.Capacity = total_Visible_Memory_Size.ToString();
            }
            return info;

        }
    }
}
