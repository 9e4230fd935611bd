/*
 * Entity Framework entities for local echo copies of documents, their profile attributes, recent
 * locations, dialog settings and recent profile values. Times are stored as UTC tick counts in
 * long columns. DocumentEchoInfoEntity wraps two of these as local-time DateTime properties that
 * get no columns. NdProfileAttributeEntity rows belong to an NdDocumentEchoInfoEntity through
 * DocId. Suggestive recent locations point to a RecentLocationEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.Client.Common.Enums;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Dal.Models
{
  public class DocumentEchoInfoEntity
  {
    /// <summary>
    /// The local file name is the key, so each local file has at most one echo record.
    /// </summary>
    [Key]
    public string LocalFileName { get; set; }

    [Required]
    public string Id { get; set; }

    [Required]
    public string UserId { get; set; }

    public virtual NdDocumentEchoInfoEntity NdDocumentEchoInfoEntity { get; set; }

    public long ModifiedUtcTicks { get; set; }

    [Required]
    public int Version { get; set; }

    public EchoingFileStateEntity State { get; set; }

    public long AccessedUtcTicks { get; set; }

    public StampLocationEntity ConflictedStampLocation { get; set; }

    public string CreatedBy { get; set; }

    public long WriteTimeTicks { get; set; }

    public long BackupWriteTicks { get; set; }

    public string BackupFileName { get; set; }

    public bool? IsOfficialVersion { get; set; }

    public bool? IsEcho { get; set; }

    [NotMapped]
    public DateTime Modified
    {
      // Reads the stored ticks as UTC and converts them to local time. For example, ticks for
      // 12:00 UTC read as 13:00 on a machine at UTC+1.
      get { return new DateTime(ModifiedUtcTicks, DateTimeKind.Utc).ToLocalTime(); }
      // ToUniversalTime treats an Unspecified-kind value as local before its ticks are stored.
      set { ModifiedUtcTicks = value.ToUniversalTime().Ticks; }
    }

    [NotMapped]
    public DateTime Accessed
    {
      // Uses the same UTC-tick round trip as Modified.
      get { return new DateTime(AccessedUtcTicks, DateTimeKind.Utc).ToLocalTime(); }
      set { AccessedUtcTicks = value.ToUniversalTime().Ticks; }
    }
  }

  public class NdDocumentEchoInfoEntity
  {
    [Key]
    public string Id { get; set; }

    public string Identifier { get; set; }

    public string FileName { get; set; }

    public string Cabinet { get; set; }

    public ICollection<NdProfileAttributeEntity> ProfileAttributes { get; set; }
  }

  public class NdProfileAttributeEntity
  {
    /// <summary>
    /// AttributeId and DocId form the key, in that order, so an attribute id can appear once per
    /// document.
    /// </summary>
    [Key, Column(Order = 0)]
    public int AttributeId { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string Value { get; set; }

    public string Name { get; set; }

    public string RepositoryId { get; set; }

    public bool IsDateTimeValue { get; set; }

    [Key, Column(Order = 1)]
    public string DocId { get; set; }

    /// <summary>
    /// Binds the Document navigation to DocId, which is also part of this entity's key.
    /// </summary>
    [ForeignKey("DocId")]
    public virtual NdDocumentEchoInfoEntity Document { get; set; }
  }

  public class RecentLocationEntity
  {
    [Key]
    public string LocationId { get; set; }

    public string LocationName { get; set; }

    public int LocationType { get; set; }

    public string LocationPath { get; set; }
  }

  public class DialogViewOptionsEntity
  {
    /// <summary>
    /// Setting alone is the key, so each setting name holds a single value.
    /// </summary>
    [Key, Column(Order = 0)]
    public string Setting { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string Value { get; set; }
  }

  public class RecentProfileAttributeEntity
  {
    [Key, Column(Order = 0)]
    public int Id { get; set; }

    public int AttrNum { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string Value { get; set; }

    /// <summary>
    /// This is nullable, so a recent attribute row may carry no date ticks.
    /// </summary>
    public long? DateValueUtcTicks { get; set; }

    public string Description { get; set; }

    [Column(Order = 1)]
    public int RecentProfileTemplateEntityId { get; set; }

    /// <summary>
    /// Links each recent attribute value to its template through RecentProfileTemplateEntityId.
    /// </summary>
    [ForeignKey("RecentProfileTemplateEntityId")]
    public virtual RecentProfileTemplateEntity RecentProfileTemplateEntity { get; set; }
  }

  public class SuggestiveRecentLocationEntity
  {
    [Key]
    public int Id { get; set; }

    public string UserId { get; set; }

    public string EmailAddress { get; set; }

    public long UpdatedUtcTicks { get; set; }

    public string RecentLocationId { get; set; }
    /// <summary>
    /// Makes RecentLocationId the foreign key for the RecentLocation navigation.
    /// </summary>
    [ForeignKey("RecentLocationId")]
    public virtual RecentLocationEntity RecentLocation { get; set; }

    /// <summary>
    /// Stored as ntext with no length limit.
    /// </summary>
    [Column(TypeName = "ntext")]
    [MaxLength]
    public string RetainedAttributes { get; set; }

    public string CabinetId { get; set; }
  }
}
