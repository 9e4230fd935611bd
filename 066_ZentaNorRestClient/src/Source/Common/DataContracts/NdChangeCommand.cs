/*
 * Describes one change to an item in JSON: the command string, the item's two ids, its name and
 * path, its parent container, created and modified dates, an official version number and a sync
 * counter. The constructor gives each instance built with new a fresh local Guid. That Guid has no
 * DataMember, so it is never serialized.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class NdChangeCommand {

        public NdChangeCommand() {

            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Not a DataMember, so it is left out of serialized output; ToString prints it next to the
        /// payload fields.
        /// </summary>
        public Guid Id { get; set; }

        [DataMember(Name = "command")]
        public string Command { get; set; }

        [DataMember(Name = "container", IsRequired = false)]
        public string ParentContainerId { get; set; }

        [DataMember(Name = "created", IsRequired = false)]
        public DateTime? ServerCreatedDate { get; set; }

        [DataMember(Name = "envID")]
        public string ItemId { get; set; }

        [DataMember(Name = "id", IsRequired = false)]
        public string ItemIdentifier { get; set; }

        [DataMember(Name = "isContainer", IsRequired = false)]
        public bool IsContainer { get; set; }

        [DataMember(Name = "modified", IsRequired = false)]
        public DateTime? ServerModifiedDate { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "officialVer", IsRequired = false)]
        public int? OfficialVersionNumber { get; set; }

        [DataMember(Name = "syncMod")]
        public long SyncMod { get; set; }

        /// <summary>
        /// Log-friendly text with command, container, envID, isContainer, name, path, syncMod and
        /// the local Id; the dates, id and officialVer are not included.
        /// </summary>
        public override string ToString() {

            return $"[command: \"{Command}\", container: \"{ParentContainerId}\", envID: \"{ItemId}\"," +
                   $" isContainer: \"{IsContainer}\", name: \"{Name}\", path: \"{Path}\", syncMod: \"{SyncMod}\", Id: \"{Id}\"]";
        }
    }
}
