namespace ZentaNor.SyncClient.Common.Migrations {

    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class ExtendChangeCommandWithMoveDestinationContainerId : DbMigration, IMigrationMetadata {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(ExtendChangeCommandWithMoveDestinationContainerId));
        
        public override void Up() {
            AddColumn("dbo.ChangeCommands", "MoveDestinationContainerId", c => c.String(maxLength: 4000));
        }
        
        public override void Down() {
            DropColumn("dbo.ChangeCommands", "MoveDestinationContainerId");
        }

        string IMigrationMetadata.Id { get { return "201610211203054_ExtendChangeCommandWithMoveDestinationContainerId"; } }
        string IMigrationMetadata.Source { get { return null; } }
        string IMigrationMetadata.Target { get { return Resources.GetString("Target"); } }
    }
}
