/*
 * Copies one V2 Permission entry field for field into a V1 NdDocumentPermission, renaming
 * Principal to User and Default to DefaultPermissions; response has no null check, so it must be
 * non-null.
 */
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Rest.Contracts.Models.V1;
using v1_models = ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
	public class PermissionConverter : IResponseConverter<NdDocumentPermission, Permission>
	{
		public NdDocumentPermission Convert(Permission response, params object[] convertParams)
		{
			return new v1_models.NdDocumentPermission {
				User = response.Principal,
				Name = response.Name,
				Edit = response.Edit,
				View = response.View,
				Share = response.Share,
				Administer = response.Administer,
				DefaultPermissions = response.Default,
				None = response.None,
				Persistent = response.Persistent
			};
		}
	}
}
