/*
 * Entity for one change command per user, keyed by UserId then Id. The constructors fill it from a
 * server DTO, a SyncItem, an NdContainer, document information, or another command. All except the
 * DTO constructor chain to the parameterless one, which gives a new GUID. The DTO constructor
 * keeps the server's Id and marks the item as synchronized. Every non-default constructor starts
 * with IsFailExecute false.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class ChangeCommand
    {
        /// <summary>
        /// Each command built locally gets a new GUID so it does not collide with other commands of
        /// the same user.
        /// </summary>
        public ChangeCommand()
        {
            this.Id = Guid.NewGuid();
        }

        /// <summary>
        /// Takes the Id from the DTO instead of generating one, so a command received from the
        /// server keeps its server identity.
        /// </summary>
        public ChangeCommand(NdChangeCommand commandDTO, string currentUserId)
        {
            this.UserId = currentUserId;
            this.Id = commandDTO.Id;
            this.Command = commandDTO.Command;
            this.ParentContainerId = commandDTO.ParentContainerId;
            this.ItemId = commandDTO.ItemId;
            this.ItemIdentifier = commandDTO.ItemIdentifier;
            this.IsContainer = commandDTO.IsContainer;
            this.Name = commandDTO.Name;
            this.Path = commandDTO.Path;
            this.SyncMod = commandDTO.SyncMod;
            this.ItemCreatedDate = commandDTO.ServerCreatedDate;
            this.ItemModifiedDate = commandDTO.ServerModifiedDate;
            this.OfficialVersionNumber = commandDTO.OfficialVersionNumber;
            // Only this constructor sets IsItemSynchronized; the others leave it false.
            this.IsItemSynchronized = true;
            this.IsFailExecute = false;
        }

        /// <summary>
        /// Builds a command from local sync state, using the item's envelope ID as ItemId and its
        /// local path as Path.
        /// </summary>
        public ChangeCommand(SyncItem syncItem, string commandType) : this()
        {
            this.Command = commandType;
            this.UserId = syncItem.UserId;
            this.ItemId = syncItem.EnvelopeId;
            this.ItemIdentifier = syncItem.Identifier;
            this.ParentContainerId = syncItem.ParentContainerEnvelopeId;
            this.IsContainer = syncItem.IsContainer;
            this.Name = syncItem.NdName;
            this.Path = syncItem.LocalPath;
            this.SyncMod = syncItem.SyncMod;
            this.ItemModifiedDate = syncItem.LastModifiedDateUtc;
            this.IsFailExecute = false;
            this.ItemHasTooLongName = syncItem.ItemHasTooLongName;
            this.ItemsTooLongNameIterator = syncItem.ItemsTooLongNameIterator;
        }

        /// <summary>
        /// Containers always produce a container command, with the container's path as Path; sync
        /// mode and dates stay at their defaults.
        /// </summary>
        public ChangeCommand(NdContainer ndContainer, string commandType) : this()
        {
            this.Command = commandType;
            this.UserId = ndContainer.UserId;
            this.ItemId = ndContainer.EnvelopeId;
            this.ItemIdentifier = ndContainer.Identifier;
            this.ParentContainerId = ndContainer.ParentContainerEnvelopeId;
            this.IsContainer = true;
            this.Name = ndContainer.NdName;
            this.Path = ndContainer.ContainerNdPath;
            this.IsFailExecute = false;
            this.ItemHasTooLongName = ndContainer.ItemHasTooLongName;
            this.ItemsTooLongNameIterator = ndContainer.ItemsTooLongNameIterator;
        }

        /// <summary>
        /// The chained constructor first fills document fields from the server information; the
        /// lines below then overwrite the container, parent, path and user with the local
        /// SyncItem's values, which that constructor does not set.
        /// </summary>
        public ChangeCommand(
            SyncItem syncItem,
            NdDocumentInformation ndDocumentInformation,
            string commandType) : this(ndDocumentInformation, commandType)
        {
            this.IsContainer = syncItem.IsContainer;
            this.ParentContainerId = syncItem.ParentContainerEnvelopeId;
            this.Path = syncItem.LocalPath;
            this.UserId = syncItem.UserId;
            this.ItemHasTooLongName = syncItem.ItemHasTooLongName;
            this.ItemsTooLongNameIterator = syncItem.ItemsTooLongNameIterator;
        }

        /// <summary>
        /// Does not set UserId, ParentContainerId, Path or IsContainer, so callers of this
        /// constructor alone must supply them.
        /// </summary>
        public ChangeCommand(NdDocumentInformation ndDocumentInformation, string commandType)
            : this()
        {
            this.Command = commandType;
            this.IsFailExecute = false;

            var docInfo = ndDocumentInformation.DocInfo;
            this.ItemId = docInfo.Envelope;
            this.ItemIdentifier = docInfo.Id;
            this.ItemCreatedDate = docInfo.CreatedDate;
            this.ItemModifiedDate = docInfo.ModifiedDate;
            // The name comes from EnvironmentHelper.GetDocumentName over the whole document
            // information, not only DocInfo.
            this.Name = Helpers.EnvironmentHelper.GetDocumentName(ndDocumentInformation);
            this.OfficialVersionNumber = docInfo.OfficialVersion;
            this.SyncMod = docInfo.SyncMod;
        }

        /// <summary>
        /// Copies another command's item data under a new command type and a new Id; the fail flag
        /// is reset rather than copied.
        /// </summary>
        public ChangeCommand(ChangeCommand anotherChangeCommand, string commandType) : this()
        {
            this.Command = commandType;
            this.UserId = anotherChangeCommand.UserId;
            this.ItemId = anotherChangeCommand.ItemId;
            this.ItemIdentifier = anotherChangeCommand.ItemIdentifier;
            this.ParentContainerId = anotherChangeCommand.ParentContainerId;
            this.IsContainer = anotherChangeCommand.IsContainer;
            this.Name = anotherChangeCommand.Name;
            this.Path = anotherChangeCommand.Path;
            this.SyncMod = anotherChangeCommand.SyncMod;
            this.ItemCreatedDate = anotherChangeCommand.ItemCreatedDate;
            this.ItemModifiedDate = anotherChangeCommand.ItemModifiedDate;
            this.IsFailExecute = false;
            this.ItemHasTooLongName = anotherChangeCommand.ItemHasTooLongName;
            this.ItemsTooLongNameIterator = anotherChangeCommand.ItemsTooLongNameIterator;
        }

        /// <summary>
        /// Key order 0 makes UserId the first column of the composite key, followed by Id.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 1)]
        public Guid Id { get; set; }

        public string Command { get; set; }

        public string ParentContainerId { get; set; }

        public string MoveDestinationContainerId { get; set; }

        public string ItemId { get; set; }

        public string ItemIdentifier { get; set; }

        public bool IsContainer { get; set; }

        public bool IsItemSynchronized { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public long SyncMod { get; set; }

        public bool IsFailExecute { get; set; }

        public DateTime? ItemCreatedDate { get; set; }

        public DateTime? ItemModifiedDate { get; set; }

        public int? OfficialVersionNumber { get; set; }

        public bool ItemHasTooLongName { get; set; }
        public int? ItemsTooLongNameIterator { get; set; }
    }
}
