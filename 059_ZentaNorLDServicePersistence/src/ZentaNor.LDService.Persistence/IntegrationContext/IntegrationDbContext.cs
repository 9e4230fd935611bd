/*
 * The Entity Framework 6 context over the [Integration] views, built on the decrypted
 * "IntegrationConnectionString". Model building maps each entity type to the view named by its
 * ViewName field and registers two attribute conventions. It also adds the one-to-zero-or-one and
 * many-to-many links that attributes alone do not express.
 */
using System.Data.Entity;
using System.Data.SqlClient;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Persistence.IntegrationContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext
{
    /// <summary>
    /// The read-only views of the synchronized data for integrations, schema [Integration]; the views are made by the
    /// storage migrations, so this context creates nothing.
    /// </summary>
    public class IntegrationDbContext : DbContext
    {
        /// <summary>
        /// The schema that OnModelCreating gives every entity type through ToTable.
        /// </summary>
        public const string IntegrationSchema = "Integration";

        /// <summary>
        /// A null initializer makes EF skip both creating the database and comparing the model with
        /// it. A view that does not match the model shows up only when a query runs.
        /// </summary>
        static IntegrationDbContext()
        {
            Database.SetInitializer<IntegrationDbContext>(null);
        }

        /// <summary>
        /// The context owns the connection and disposes it together with itself.
        /// </summary>
        public IntegrationDbContext()
            : base(new SqlConnection(ConnectionStringProvider.GetDecryptedConnectionString("IntegrationConnectionString")), true)
        {
        }

        /// <summary>
        /// The ViewName lookup uses reflection on every entity type. A type without a public static
        /// ViewName field makes GetField return null, and model building then fails with a
        /// NullReferenceException.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Add(new IsUnicodeAttributeConvention());
            modelBuilder.Conventions.Add(new FixedLengthAttributeConvention());

            // Every view model names its view in its ViewName constant.
            modelBuilder.Types().Configure(c => c.ToTable((string)c.ClrType.GetField("ViewName").GetValue(null), IntegrationSchema));

            // One-to-zero-or-one: a document may have one email profile, and each profile needs
            // its document. EF6 uses the profile's key as the foreign key to the document.
            modelBuilder.Entity<DocumentView>()
                .HasOptional(d => d.EmailProfile)
                .WithRequired(e => e.Document);

            modelBuilder.Entity<DocumentView>()
                .HasOptional(d => d.Miscellaneous)
                .WithRequired(e => e.Document);

            // Many-to-many through a join table named explicitly in dbo, outside the Integration
            // schema that the ViewName mapping gives entity types. Its columns are Cabinet_Id and
            // ProfileAttributeDefinition_Id.
            modelBuilder.Entity<CabinetView>()
                .HasMany(c => c.ProfileAttributeDefinitions)
                .WithMany(d => d.Cabinets)
                .Map(m => m.ToTable("CabinetProfileAttributeDefinitions", "dbo").MapLeftKey("Cabinet_Id").MapRightKey("ProfileAttributeDefinition_Id"));
        }

        public virtual DbSet<RepositoryView> Repositories { get; set; }

        public virtual DbSet<RepositoryUsersView> RepositoryUsers { get; set; }

        public virtual DbSet<RepositoryGroupView> RepositoryGroups { get; set; }

        public virtual DbSet<RepositoryGroupMemberView> RepositoryGroupMembers { get; set; }

        public virtual DbSet<UserView> Users { get; set; }

        public virtual DbSet<HostSettingsView> HostSettings { get; set; }

        public virtual DbSet<CredentialView> Credentials { get; set; }

        public virtual DbSet<CabinetView> Cabinets { get; set; }

        public virtual DbSet<CabinetAclView> CabinetsAcl { get; set; }

        public virtual DbSet<ProfileAttributeDefinitionView> ProfileAttributeDefinitions { get; set; }

        public virtual DbSet<LookupView> Lookups { get; set; }

        public virtual DbSet<LookupAccessView> LookupAccess { get; set; }

        public virtual DbSet<DocumentView> Documents { get; set; }

        public virtual DbSet<DocumentAclView> DocumentsAcl { get; set; }

        public virtual DbSet<CustomProfileAttributeView> CustomProfileAttributes { get; set; }

        public virtual DbSet<DocumentVersionView> DocumentVersions { get; set; }

        public virtual DbSet<DocumentAttachmentView> DocumentAttachments { get; set; }

        public virtual DbSet<DocumentMiscellaneousView> DocumentMiscellaneous { get; set; }

        public virtual DbSet<EmailProfileAttributeView> EmailProfileAttributes { get; set; }

        public virtual DbSet<EmailProfileAttachmentView> EmailProfileAttachments { get; set; }

        public virtual DbSet<DocumentLinksView> DocumentLinks { get; set; }

        public virtual DbSet<DocumentLocationView> DocumentLocations { get; set; }

        public virtual DbSet<DocumentDocumentLocationView> DocumentDocumentLocations { get; set; }
    }
}
