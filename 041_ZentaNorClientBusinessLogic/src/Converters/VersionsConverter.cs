/*
 * Projects the version list of a V2 DocumentModel into a V1 NdVersionList, carrying Label,
 * IsLatest and MipPolicyName in addition to the fields the document-information converter maps.
 */
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using System;
using System.Linq;
using ZentaNor.Rest.Contracts.Models.V1;
using v1_models = ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
	public class VersionsConverter : IResponseConverter<NdVersionList, DocumentModel>
	{
		public NdVersionList Convert(DocumentModel response, params object[] convertParams)
		{
			// A null response yields null rather than a list with no items.
			if(response == null)
				return null;
			
			// Items is null when the version collection is missing; null entries inside it are
			// dropped before mapping, so Items can be shorter than the source list.
			return new NdVersionList() {
				Items = response.Versions?.Versions?.Where(version=>version!=null).Select(version => new NdVersion {
					Created = version.Created,
					CreatedBy = version.CreatedBy,
					Description = version.Description,
					Extension = version.Ext,
					FlexStoreId = version.FlexStoreId,
					IsLocked = version.Locked,
					IsOfficial = version.Official,
					IsRevoked = version.DeliveryRevoked,
					Modified = version.Modified,
					ModifiedBy = version.ModifiedBy,
					Number = version.Number,
					VersionName = version.Name,
					VersionLabel  = version.Label,
					IsLatest = version.IsLatest,
					MipPolicyName = version.MipPolicyName
				}).ToList()
			};
		}
	}
}
