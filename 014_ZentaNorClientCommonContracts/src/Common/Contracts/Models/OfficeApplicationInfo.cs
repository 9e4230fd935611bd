using System;
using System.Diagnostics;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class OfficeApplicationInfo
    {
        public ZentaNor.Client.Common.Contracts.Enums.OfficeApplications ApplicationType { get; set; }

        /// <summary>
        /// flag that shows is office application 32 or 64 bit. Null - if unknown
        /// </summary>
        public Boolean? Is64Bit { get; set; }

        /// <summary>
        /// Version details read from an executable file's version resource; nothing here fills it.
        /// </summary>
        public FileVersionInfo VersionInfo { get; set; }
    }
}
