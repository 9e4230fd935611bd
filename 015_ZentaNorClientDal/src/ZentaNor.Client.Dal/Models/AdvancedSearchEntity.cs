/*
 * Stores one saved search text for each user and cabinet, as an Entity Framework entity.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Dal.Models
{
  public class AdvancedSearchEntity
  {
    /// <summary>
    /// UserId and CabinetId together form the key, in that order, so each pair holds one row.
    /// </summary>
    [Key, Column(Order = 1)]
    public string UserId { get; set; }

    [Key, Column(Order = 2)]
    public string CabinetId { get; set; }

    [Column(TypeName = "ntext")]
    [MaxLength]
    public string LastSearch { get; set; }
  }
}
