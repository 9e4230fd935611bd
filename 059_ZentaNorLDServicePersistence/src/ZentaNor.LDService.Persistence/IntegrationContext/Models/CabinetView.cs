/*
 * Entity for one cabinet read from the CabinetsView view. It is keyed by its string id and linked
 * to its repository, its credentials, its profile attribute definitions and its access entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class CabinetView
    {
        public const string ViewName = "CabinetsView";

        [Key]
        [FixedLength(11)]
        [RegularExpression("^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string Id { get; set; }

        /// <summary>
        /// Same shape as Id but with the "CA-" prefix: 3 + 8 = 11 characters.
        /// </summary>
        [FixedLength(11)]
        [RegularExpression("^CA-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string RepositoryId { get; set; }

        [Required]
        [StringLength(64)]
        public string Name { get; set; }

        public int WorkspaceAttributeId { get; set; }

        [StringLength(512)]
        public string WorkspaceAttributePluralName { get; set; }

        /// <summary>
        /// A non-nullable int, so every cabinet must link to credentials.
        /// </summary>
        public int CredentialsId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(RepositoryId))]
        public virtual RepositoryView Repository { get; set; }

        [ForeignKey(nameof(CredentialsId))]
        public virtual CredentialView Credentials { get; set; }

        public virtual ICollection<ProfileAttributeDefinitionView> ProfileAttributeDefinitions { get; set; }

        /// <summary>
        /// EF pairs this collection with CabinetAclView.Cabinet, the only matching reference on
        /// that side.
        /// </summary>
        public virtual ICollection<CabinetAclView> Acl { get; set; }

        /// <summary>
        /// A cabinet with Id NG-AB12CD34 and Name Finance prints as
        /// CabinetView::NG-AB12CD34::Finance.
        /// </summary>
        public override string ToString() => $"{nameof(CabinetView)}::{Id}::{Name}";
    }
}
