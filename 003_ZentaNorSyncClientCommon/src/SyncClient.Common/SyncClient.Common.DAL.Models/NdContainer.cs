/*
 * Entity Framework model of a container tree scoped to one user. Each row is keyed by UserId plus
 * EnvelopeId. It points to its parent through the same UserId and ParentContainerEnvelopeId, so a
 * parent and its child share a user. Unmapped properties are worked out from ContainerType on each
 * read, two of them by membership in type lists from ConstantValues.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class NdContainer
    {
        #region Properties

        [Key]
        [Column(Order = 0)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 1)]
        public string EnvelopeId { get; set; }

        /// <summary>
        /// The composite foreign key reuses the UserId key column and adds
        /// ParentContainerEnvelopeId. When that column is null, the container has no parent.
        /// </summary>
        [ForeignKey("UserId,ParentContainerEnvelopeId")]
        [InverseProperty("ChildContainers")]
        public virtual NdContainer ParentContainer { get; set; }

        public virtual IList<NdContainer> ChildContainers { get; set; }

        public string Identifier { get; set; }

        public string NdName { get; set; }

        public string LocalName { get; set; }

        public string ContainerLocalPath { get; set; }

        public string ContainerNdPath { get; set; }

        public NdSyncContainerType ContainerType { get; set; }

        public bool IsLinked { get; set; }

        public string ParentContainerEnvelopeId { get; set; }

        public bool ItemHasTooLongName { get; set; }

        public int? ItemsTooLongNameIterator { get; set; }

        #endregion

        #region Calculated properties

        /// <summary>
        /// Not stored; it compares ContainerType directly, so changing the type changes this at
        /// once.
        /// </summary>
        [NotMapped]
        public bool IsRepository => ContainerType == NdSyncContainerType.Repository;

        /// <summary>
        /// True only for a repository whose ContainerLocalPath is null, empty or whitespace. A
        /// non-repository is always false, even with an empty path.
        /// </summary>
        [NotMapped]
        public bool IsRepositoryWithSkippedFolder => IsRepository && string.IsNullOrWhiteSpace(ContainerLocalPath);

        /// <summary>
        ///     Indicates that container is restricted to delete
        /// </summary>
        [NotMapped]
        public bool IsDeletionRestricted => ConstantValues.ContainersDeletionRestrictedTypes.Contains(ContainerType);

        /// <summary>
        /// The answer depends entirely on the type list in ConstantValues, so adding a type there
        /// changes every container of that type.
        /// </summary>
        [NotMapped]
        public bool ShouldContainerFolderBeLocked => ConstantValues.ContainerTypesWhichShouldBeLocked.Contains(ContainerType);

        #endregion
    }
}
