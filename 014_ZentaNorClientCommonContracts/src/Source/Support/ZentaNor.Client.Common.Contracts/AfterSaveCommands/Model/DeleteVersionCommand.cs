/*
 * Identifies one document version by Id and Version number, with its local file name.
 * PreviousOfficialVersion is nullable and is null when none is given.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class DeleteVersionCommand : BaseAfterSaveCommand
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public string LocalFileName { get; set; }

        [DataMember]
        public int? PreviousOfficialVersion { get; set; }
    }
}
