/*
 * Builds the V1 NdDocumentStat summary from a V2 DocumentModel, copying identity, envelope,
 * creator, modifier, extension and name fields plus a checked-out block.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Rest.Contracts.Models.V1;
using v1_models = ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
	public class NdDocumentStatConverter : IResponseConverter<NdDocumentStat, DocumentModel>
	{
		public NdDocumentStat Convert(DocumentModel response, params object[] convertParams)
		{
			// response and response.Attributes are dereferenced without null checks, so both must
			// be non-null; only CheckedOut is optional, with When defaulting to DateTime.MinValue
			// and By taken from Name.
			var ndDocumentStat = new NdDocumentStat {
				CreatedBy = response.Attributes.CreatedBy,
				CreatedByGuid = response.Attributes.CreatedByGuid,
				CreatedDate = response.Attributes.Created,
				Envelope = response.EnvId,
				Id = response.DocId,
				CheckedOutInfo = new v1_models.NdCheckedOutInfo {
					By = response.CheckedOut?.Name,
					Comment = response.CheckedOut?.Comment,
					When = response.CheckedOut?.When ?? DateTime.MinValue
				},
				ModifiedBy = response.Attributes.ModifiedBy,
				ModifiedByGuid = response.Attributes.ModifiedByGuid,
				ModifiedDate = response.Attributes.Modified,
				Extension = response.Attributes.Ext,
				Name = response.Attributes.Name
			};
			return ndDocumentStat;
		}
	}
}
