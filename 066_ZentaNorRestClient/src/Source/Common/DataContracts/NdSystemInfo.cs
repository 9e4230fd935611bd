/*
 * Server system info holding release and server names. The release name is split into major and
 * minor numbers on each read, and those computed values are never serialized.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract(Name = "SystemInfo")]
    public class NdSystemInfo
    {
        private const int MAJOR_PART_INDEX = 0;
        private const int MINOR_PART_INDEX = 1;

        [DataMember(Name = "ReleaseName")]
        public string ReleaseName { get; set; }

        [DataMember(Name = "ServerName")]
        public string ServerName { get; set; }

        [IgnoreDataMember]
        public int ReleaseMajorPart
        {
            get
            {
                return GetVersionPart(MAJOR_PART_INDEX);
            }
        }

        [IgnoreDataMember]
        public int ReleaseMinorPart
        {
            get
            {
                return GetVersionPart(MINOR_PART_INDEX);
            }
        }

        /// <summary>
        /// Splits ReleaseName on dots and parses the part at index; a missing or non-numeric part
        /// yields 0. For "10.2.x" major is 10 and minor is 2; for "10" minor is 0.
        /// </summary>
        private int GetVersionPart(int index)
        {
            int result;
            var parts = ReleaseName.Split('.');
            var desiredPart = parts.Skip(index).FirstOrDefault();

            if (!int.TryParse(desiredPart, out result))
            {
                return 0;
            }

            return result;
        }
    }
}
