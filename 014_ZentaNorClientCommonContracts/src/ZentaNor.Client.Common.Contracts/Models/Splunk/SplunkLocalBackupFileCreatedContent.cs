/*
 * Splunk event content carrying a local backup file record under the serialized member name
 * BackupInfo.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class SplunkLocalBackupFileCreatedContent : SplunkEventContent
    {
        [DataMember(Name = "BackupInfo")]
        public LocalBackupFileCreated BackupInfo { get; set; }
    }
}
