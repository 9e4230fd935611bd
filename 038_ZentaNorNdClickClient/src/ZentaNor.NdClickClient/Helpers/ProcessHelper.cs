using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace ZentaNor.NdClickClient.Helpers
{
    public static class ProcessHelper
    {
        #region Methods

        /// <summary>
        /// Returns false for a null or empty user or an empty list, and true as soon as one
        /// process's owner matches. Each owner check runs a separate WMI query.
        /// </summary>
        public static bool IsUserOwnerOfAnyProcess(string user, List<Process> processes)
        {
            bool found = false;
            if (string.IsNullOrEmpty(user))
            {
                return false;
            }

            foreach (Process process in processes)
            {
                found = processes.Any(x => OwnerIs(x, user));
                if (found)
                {
                    return true;
                }
            }

            return found;
        }

        public static string GetOwner(this Process process)
        {
            string query = "Select * From Win32_Process Where ProcessID = " + process.Id;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                try
                {
                    // Theoretically, we dont need FirstOrDefault, because there should be only one
                    // process with such Id. But still, it safe to keep that extra check here.
                    var obj = searcher.Get().Cast<ManagementObject>().FirstOrDefault();

                    if (obj == null)
                    {
                        return null;
                    }

                    // WMI's GetOwner fills this argument array: index 0 receives the user name and
                    // index 1 the domain.
                    var argList = new object[2];
                    obj.InvokeMethod("GetOwner", argList);
                    var user = (string)argList[0];
                    var domain = (string)argList[1];

                    return string.IsNullOrEmpty(domain) ? user : string.Format("{0}\\{1}", domain, user);
                }
                catch (ManagementException)
                {
                    return null;
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A null owner from GetOwner never equals the name, so a process whose owner cannot be
        /// read does not match.
        /// </summary>
        private static bool OwnerIs(this Process process, string owner)
        {
            return owner.Equals(GetOwner(process), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

    }
}
