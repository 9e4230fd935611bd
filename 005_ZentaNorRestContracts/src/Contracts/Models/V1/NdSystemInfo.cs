/*
 * Carries the server's release name and server name, and derives the release's numeric major and
 * minor parts on demand.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract(Name = "SystemInfo")]
    public class NdSystemInfo
    {
        private const int MajorPartIndex = 0;
        private const int MinorPartIndex = 1;

        [DataMember(Name="ReleaseName")]
        public string ReleaseName { get; set; }

        [DataMember(Name = "ServerName")]
        public string ServerName { get; set; }

        [IgnoreDataMember]
        public int ReleaseMajorPart => GetVersionPart(MajorPartIndex);
        [IgnoreDataMember]
        public int ReleaseMinorPart => GetVersionPart(MinorPartIndex);

        /// <summary>
        /// Splits ReleaseName on dots and parses the part at the given index: "10.2.5" gives 10 and
        /// 2, while a missing or non-numeric part, as in "10" or "10.x", gives 0. A null
        /// ReleaseName throws.
        /// </summary>
        private int GetVersionPart(int index)
        {
            if (!int.TryParse(
                    ReleaseName.Split('.')
                    .Skip(index)
                    .FirstOrDefault(),
                out var part))
            {
                return 0;
            }
            return part;
        }
    }
}
