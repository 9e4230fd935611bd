namespace ZentaNor.Client.Dal.Migrations
{
	using System.CodeDom.Compiler;
	using System.Data.Entity.Migrations;
	using System.Data.Entity.Migrations.Infrastructure;
	using System.Resources;

	[GeneratedCode("EntityFramework.Migrations", "6.0.1-21010")]
	public sealed partial class RemoveDuplicateDocumentEchoInfoEntities : IMigrationMetadata
	{
		private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(RemoveDuplicateDocumentEchoInfoEntities));

		string IMigrationMetadata.Id
		{
			get { return "201503241153076_RemoveDuplicateDocumentEchoInfoEntities"; }
		}

		string IMigrationMetadata.Source
		{
			get { return null; }
		}

		string IMigrationMetadata.Target
		{
			get { return Resources.GetString("Target"); }
		}
	}
}
