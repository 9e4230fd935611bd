namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class IntegrationRemoveRepositoryGroupMemberDisplayNameColumn : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            Sql(PersistenceHelper.GetCreateViewIfNotExistSql("RepositoryGroupMembersView"));
            Sql(@"ALTER View [Integration].[RepositoryGroupMembersView]
                    AS
                    -- Select from [dbo].[RepositoryGroupMembers] table
                    SELECT [Id]
                          ,[GroupId]
                          ,[UserId]
                          ,[UpdatedUtc]
                      FROM [dbo].[RepositoryGroupMembers]
                    WITH CHECK OPTION;");
        }
        
        public override void Down()
        {
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202210271023228_Integration.RemoveRepositoryGroupMemberDisplayNameColumn"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(IntegrationRemoveRepositoryGroupMemberDisplayNameColumn));
    }
}
