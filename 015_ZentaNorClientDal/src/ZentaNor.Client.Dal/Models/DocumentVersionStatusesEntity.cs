/*
 * Entity Framework entities for document status tracking. DocumentVersionStatusesEntity keeps each
 * version's obtain, save and backup statuses, each with a UTC tick time and an ntext description.
 * It links through DocumentId to a DocumentStatusInfoesEntity holding the document's name and
 * checkout details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Utilities;

namespace ZentaNor.Client.Dal.Models
{
  public class DocumentVersionStatusesEntity
  {
    /// <summary>
    /// DocumentId, VersionNumber and UserId form the key, in that order, giving one row per user
    /// per document version.
    /// </summary>
    [Key]
    [Column(Order = 0)]
    public string DocumentId { get; set; }

    /// <summary>
    /// DocumentId also serves as the foreign key to the document's status row.
    /// </summary>
    [ForeignKey("DocumentId")]
    public virtual DocumentStatusInfoesEntity DocumentStatus { get; set; }

    [Key]
    [Column(Order = 1)]
    public int VersionNumber { get; set; }

    [Key]
    [Column(Order = 2)]
    public string UserId { get; set; }

    [Required]
    public string Extension { get; set; }

    public long UpdatedUtcTicks { get; set; }

    public ObtainStatusEntity ObtainStatus { get; set; }

    public long ObtainStatusUtcTicks { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string ObtainStatusDescription { get; set; }

    public SaveStatus SaveStatus { get; set; }

    public long SaveStatusUtcTicks { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string SaveStatusDescription { get; set; }

    public BackupStatusEntity BackupStatus { get; set; }

    public long BackupStatusUtcTicks { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string BackupStatusDescription { get; set; }
  }

  public class DocumentStatusInfoesEntity
  {
    [Key]
    public string Id { get; set; }

    [Required]
    public string Name { get; set; }

    public string Identifier { get; set; }

    public string CheckOutByUserId { get; set; }

    /// <summary>
    /// Unlike the tick fields, checkout time is a nullable DateTime with no kind conversion.
    /// </summary>
    public DateTime? CheckOutTime { get; set; }

    [Required]
    public long UpdatedUtcTicks { get; set; }

    public string CheckoutReason { get; set; }
  }
}
