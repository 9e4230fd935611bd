/*
 * Entity Framework row that records, for one user and one item Id, a container path and a flag
 * saying whether to add it to synchronization.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class SyncContainerOperation
    {
        #region Properties

        /// <summary>
        /// UserId and Id together form the composite key, with UserId as the first column.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 1)]
        public string Id { get; set; }

        public bool AddToSynchronization { get; set; }

        public string ContainerPath { get; set; }

        #endregion
    }
}
