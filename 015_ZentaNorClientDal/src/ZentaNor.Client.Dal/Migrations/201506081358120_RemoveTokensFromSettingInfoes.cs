namespace ZentaNor.Client.Dal.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
    public sealed class RemoveTokensFromSettingInfoes : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RemoveTokensFromSettingInfoes));
        
        string IMigrationMetadata.Id
        {
            get { return "201506081358120_RemoveTokensFromSettingInfoes"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            Sql("DELETE FROM [SettingInfoes]");
        }
        
        public override void Down()
        {
        }
    }
}
