/*
 * Maps a repository row keyed by an 11-character id with the CA- prefix, holding its name and an
 * IOSAppAccess string. It is the parent of profile attribute definitions, cabinets, groups and
 * user link rows, each reached through its own collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class RepositoryView : IObjectWithUpdated
    {
        public const string ViewName = "RepositoriesView";

        [Key]
        [IsUnicode(false)]
        [FixedLength(11)]
        [RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        public string Id { get; set; }

        [Required]
        [StringLength(64)]
        public string Name { get; set; }

        [StringLength(512)]
        public string IOSAppAccess { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual ICollection<ProfileAttributeDefinitionView> ProfileAttributeDefinitions { get; set; }

        public virtual ICollection<CabinetView> Cabinets { get; set; }

        public virtual ICollection<RepositoryUsersView> RepositoryUsers { get; set; }

        public virtual ICollection<RepositoryGroupView> Groups { get; set; }

        /// <summary>
        /// This gives, e.g., RepositoryView::CA-abcd1234::Legal. A null Name would concatenate as
        /// empty and leave a trailing ::.
        /// </summary>
        public override string ToString() => "RepositoryView::" + Id + "::" + Name;
    }
}
