/*
 * Data-contract command describing one document version to delete: the document identifier, the
 * version number, the local file copy and an optional previous official version number.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class DeleteVersionCommand : BaseAfterSaveCommand
    {
        public DeleteVersionCommand()
        {
        }

        public DeleteVersionCommand(string id, int version, string localFileName, int? previousOfficialVersion)
        {
            Id = id;
            Version = version;
            LocalFileName = localFileName;
            PreviousOfficialVersion = previousOfficialVersion;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public int Version { get; set; }
        [DataMember]
        public string LocalFileName { get; set; }
        /// <summary>
        /// Null when the caller has no previous official version to record; the parameterless
        /// constructor also leaves it null.
        /// </summary>
        [DataMember]
        public int? PreviousOfficialVersion { get; set; }
    }
}
