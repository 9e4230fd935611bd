/*
 * Maps a V2 DocumentModel onto the V1 NdDocumentInformation shape. Permission entries and the core
 * document stats are handed to the two injected converters, and both receive the same
 * convertParams. Attributes, email, status flags, owner cabinet and versions are mapped inline.
 * The instance holds no mutable state beyond those collaborators.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Rest.Contracts.Models.V1;
using v1_models = ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
	public class NdDocumentInformationConverter : IResponseConverter<NdDocumentInformation, DocumentModel>
	{
		/// <summary>
		/// Subtracted from each V2 custom attribute id to get the V1 id, so an incoming 1005
		/// becomes 5, and ids below 1000 come out negative.
		/// </summary>
		private const int AttributeIdetifierShift = 1000;

		private readonly IResponseConverter<NdDocumentPermission, Permission> permissionConverter;
		private readonly IResponseConverter<NdDocumentStat, DocumentModel> ndDocumentStatConverter;

		public NdDocumentInformationConverter(IResponseConverter<NdDocumentPermission, Permission> permissionConverter, IResponseConverter<NdDocumentStat, DocumentModel> ndDocumentStatConverter)
		{
			this.permissionConverter = permissionConverter;
			this.ndDocumentStatConverter = ndDocumentStatConverter;
		}

		public NdDocumentInformation Convert(DocumentModel response, params object[] convertParams)
		{
			// Always built, even when CheckedOut is null; then By and Comment are null and When
			// falls back to DateTime.MinValue. By takes the Guid here, whereas the stat converter
			// fills its own CheckedOutInfo.By from Name.
			var checkedOutInfo = new v1_models.NdCheckedOutInfo {
				By = response.CheckedOut?.Guid,
				Comment = response.CheckedOut?.Comment,
				When = response.CheckedOut?.When ?? DateTime.MinValue
			};

			// Permissions, Attributes and Versions are null when their source collection is null,
			// while OwnerInfo, EmailAttributes and Misc are always created and hold nulls or false
			// instead.
			var ndDocInformation = new NdDocumentInformation {
				Permissions = response.Permissions?.Acl?.Select<Permission, NdDocumentPermission>(response1 => permissionConverter.Convert(response1, convertParams)).ToList(),
				DocInfo = ndDocumentStatConverter.Convert(response, convertParams),
				Attributes = response.CustomAttributes?.Select(attribute => {
					var documentAttribute = new v1_models.NdDocumentAttribute {
						Id = attribute.Id - AttributeIdetifierShift,
						Description = attribute.Description.JoinMultipleDescriptions(),
						Value = attribute.Value.JoinMultipleValues(),
					};

					// Values keeps the raw entries next to the joined Value string, and stays null
					// when the attribute has no value list.
					documentAttribute.Values = attribute.Value?.ToList();

					// Try to parse date
					if (DateTime.TryParse(documentAttribute.Value, out var date))
					{
						// Reached only when the joined Value parses as a date under the current
						// culture; a null or unparsable Value leaves DateValue at its default.
						documentAttribute.DateValue = date;
					}

					return documentAttribute;
				}).ToList(),
				OwnerInfo = new v1_models.NdDocumentOwner {
					Cabinet = response.Locations?.Cabinets?.FirstOrDefault()?.Guid
				},
				CheckedOut = checkedOutInfo,

				EmailAttributes = new v1_models.NdEmailAttributes
				{
					Attachments = response.Email?.Attachments?.Select(attachment=> new v1_models.NdEmailAttachment
						{
							Name = attachment.Name
						})
						.ToList(),
					Cc = response.Email?.CC,
					From = response.Email?.From,
					Id = response.Email?.MessageId,
					Subject = response.Email?.Subject,
					To = response.Email?.To
				},

				Misc = new v1_models.NdDocumentMiscellaneousInfo{
					IsApproved = response.Status?.Approved ?? false,
					IsArchived = response.Status?.Archived ?? false,
					IsDeleted  = response.Status?.Deleted ?? false,
					IsEcho     = response.Status?.Echo ?? false,
					IsExternal = response.Status?.External ?? false,
					IsFavorite = response.Status?.Favorite ?? false,
					IsHold     = response.Status?.Hold ?? false,
					IsSigned   = response.Status?.Signed ?? false
				},
				Versions = response.Versions?.Versions?.Select(versionInfo => new v1_models.NdVersionInformation
				{
					Created = versionInfo.Created,
					CreatedBy = versionInfo.CreatedBy,
					Description = versionInfo.Description,
					Extension = versionInfo.Ext,
					IsLocked = versionInfo.Locked,
					IsOfficial = versionInfo.Official,
					IsRevoked = versionInfo.DeliveryRevoked,
					Modified = versionInfo.Modified,
					ModifiedBy = versionInfo.ModifiedBy,
					Number = versionInfo.Number,
					VersionName = versionInfo.Name,
					FlexStoreId = versionInfo.FlexStoreId,
					WopiSrc = versionInfo.Wopi
				}).ToList()
			};

			return ndDocInformation;
		}
	}
}
