/*
 * Describes a cabinet for the client: its id and name, owning repository, logo, workspace
 * attribute naming, feature flags, source path attribute and a user group name. A derived type
 * adds one more attribute id.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
	public class CabinetInfo
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public string WorkspaceAttributePluralName { get; set; }

		public int WorkspaceAttributeId { get; set; }

		public string RepositoryId { get; set; }

		public string RepositoryName { get; set; }

		public string LogoUri { get; set; }

		public bool IsCollaborationSpacesEnabled { get; set; }

		/// <summary>
		/// Nullable, so null leaves the admin status unset, which is distinct from false.
		/// </summary>
		public bool? IsUserCabinetAdmin { get; set; }
        
		public bool HideFoldersNode { get; set; }

		/// <summary>
		/// ID of the source path profile attribute
		/// </summary>
		public int SourcePathAttributeId { get; set; }

		public string ClosedAttributeFilingAllowedUserGroup { get; set; }
    }

	public class CabinetInfoWithWorkspaceOrganizedAttributeData : CabinetInfo
	{
		public int WorkspaceOrganizedAttributeID { get; set; }
	}
}
