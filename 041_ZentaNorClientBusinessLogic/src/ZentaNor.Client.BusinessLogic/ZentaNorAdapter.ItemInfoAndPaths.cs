/*
 * The partial adapter class reads item, cabinet, membership and document information through the
 * REST facade's V1 and V2 endpoints and turns it into client models, chaining each step with
 * ContinueWith on OperationResult. GetItemPath builds a breadcrumb from the item outward: the item
 * itself, its type-specific ancestors, then its cabinet and repository root. Some paths touch the
 * cache manager around their requests, for document info and favorite workspaces.
 * BuildLocationMetadataBasedOnAttributesCollection merges explicit and location default attributes
 * against the cabinet's attribute definitions before defaulted values are loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using ZentaNor.Client.BusinessLogic.Extensions;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators.Caching;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.V1.Parameters;
using ZentaNor.Rest.V2.Parameters;
using SelectParameter = ZentaNor.Rest.V2.Parameters.SelectParameter;

namespace ZentaNor.Client.BusinessLogic
{
	public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
	{
		/// <summary>
		/// Virtual and root-like item kinds return an empty successful result without any request.
		/// Documents are fetched through V2 with all optional info. Container kinds are delegated
		/// to GetContainerInfoInternal. Any other type throws NotSupportedException.
		/// </summary>
		private OperationResult<T> GetItemInfoInternal<T>(
			string id,
			StorageItemType storageItemType,
			IResponseConverter<T, DocumentModel> converter)
		{
			switch (storageItemType)
			{
				case StorageItemType.SmartItem:
				case StorageItemType.WorkPage:
				case StorageItemType.MyProfileDocument:
				case StorageItemType.RepositoryRoot:
				case StorageItemType.MyProfileDocumentUnderDevelopment:
				case StorageItemType.ClmCategory:
				case StorageItemType.Cabinet:
					return OperationResult.Successful<T>();
				case StorageItemType.Document:
					// Runs before the Info request, so whatever it invalidates is already gone
					// when that request is made.
					InvalidateDocumentInfoFromCache(id);
					return restApiFacade.V2.Document
										.Info(id, OptionalAttributesHolder.AllInfo)
										.ContinueWith(i => converter.Convert(i));
				case StorageItemType.Folder:
				case StorageItemType.LocationDocuments:
				case StorageItemType.MyProfileFolder:
				case StorageItemType.Workspace:
				case StorageItemType.MyProfileSection:
					return GetContainerInfoInternal(id, converter);
				default:
					throw new NotSupportedException();
			}
		}
		
		/// <summary>
		/// Recent workspaces use the same optional attribute set as favorites, and each response
		/// item becomes a StorageItemInfo.
		/// </summary>
		private OperationResult<List<StorageItemInfo>> GetRecentWorkspacesImpl(string cabinetId, CancellationToken token = default(CancellationToken))
		{
			return restApiFacade.V2
								.User.GetRecentWorkspaces(cabinetId, OptionalAttributesHolder.ZentaNorAdapterFavoriteAndRecentWorkspaces, token)
								.ContinueWith(response => storageItemConverter.Convert(response).ToList());
		}

		/// <summary>
		/// The lookup goes through the user's cabinet list. SingleOrDefault gives null when no
		/// cabinet has this id and throws if more than one does.
		/// </summary>
		private OperationResult<CabinetInfo> GetCabinetInfoImpl(string id, CancellationToken token = default(CancellationToken))
		{
			return GetUserCabinets().ContinueWith(cabinets => cabinets.SingleOrDefault(c => c.Id == id));
		}

		private OperationResult<CabinetInfoWithWorkspaceOrganizedAttributeData> GetCabinetInfoWithWorkspaceOrganizedAttributeData(string id, CancellationToken token = default(CancellationToken))
		{
			// The id is passed to the converter as well as to the request.
			return restApiFacade.V1
								.Cabinet.GetCabinetInfo(id, token)
								.ContinueWith(ndCabinetInfo => ndCabinetInfo.ConvertToCabinetInfoWithWorkspaceOrganizedAttributeData(id));
		}

		private OperationResult<MembershipModel> GetMembershipImpl(CancellationToken token = default(CancellationToken))
		{
			// Asks for attribute groups, reference repository ids and storage assignments, limited
			// to document, folder and smart group membership.
			return restApiFacade.V2
								.User.GetMembership(new List<OptionalAttributes>
								{
									OptionalAttributes.AttributeGroups,
									OptionalAttributes.ReferenceRepositoryIds,
									OptionalAttributes.StorageAssignments
								},
								new List<Membership> { Membership.Documents, Membership.Folders, Membership.SmartGroups }, token);
		}

		private OperationResult<DocumentInfo> GetDocumentInfoImpl(string id, bool clearCache = false, bool getDLPPolicy = false, bool loadLookupValues = true, CancellationToken token = default(CancellationToken), List<OptionalAttributes> optionalAttributes = null)
		{
			if (clearCache)
			{
				// The lambda repeats the exact Info call made below with the same id, optional
				// attributes and token, so the entry it names is the one that call would read.
				cacheManager
					.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
						() =>
							restApiFacade.V2.Document
							 .Info(id, optionalAttributes, token));
			}

			OperationResult<DocumentModel> documentInfoResult = restApiFacade
																	.V2.Document
																	.Info(id, optionalAttributes, token);

			// The metadata lookup in BuildDocumentInfoFromDocumentModel is chained after the
			// document request, so it works on the model that request returned.
			return documentInfoResult.ContinueWith(i => {
											return BuildDocumentInfoFromDocumentModel(i, id, getDLPPolicy, loadLookupValues, token);
										})
										.ContinueWith(docInfo => OperationResult.Successful(docInfo));
		}

		private OperationResult<DocumentInfo> BuildDocumentInfoFromDocumentModel(DocumentModel documentModel, string id, bool getDLPPolicy, bool loadLookupValues, CancellationToken token)
		{
			// The same model is converted twice: once into the DocumentInfo that is returned, and
			// once to get the raw attributes that GetMetadataImpl resolves for the document's
			// cabinet.
			DocumentInfo documentInfo = documentConverter.Convert(documentModel);

			return GetMetadataImpl(documentInfo.CabinetId, ndDocumentInformationConverter.Convert(documentModel).Attributes, loadLookupValues: loadLookupValues, token: token)
				.ContinueWith(metadata => {
					// The null-conditional leaves ProfileAttributes null instead of throwing when
					// no metadata comes back.
					documentInfo.ProfileAttributes = metadata?.ProfileAttributes;
					return documentInfo;
				});
		}
		
		private List<OptionalAttributes> GetOptionalAttributesForContainerRequest(bool foldersOnly, bool loadEmailAttributes)
		{
			// Folder-only requests need just container and sidebar data. Otherwise the default
			// document-list selection with long names is used, plus email attributes when asked
			// for.
			if (foldersOnly)
			{
				return new List<OptionalAttributes>
				{
					OptionalAttributes.Container,
					OptionalAttributes.FieldSidebarInformation,
				};
			}

			return loadEmailAttributes
				? SelectParameter.DefaultDocumentListWithLongNameAttributesAndEmailAttributes
				: SelectParameter.DefaultDocumentListWithLongNameAttributes;
		}

		/// <summary>
		/// A failed result and a thrown exception both end in an empty successful result, and the
		/// exception is logged. Callers therefore never receive a failure from this helper.
		/// </summary>
		private OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(Func<OperationResult<GrantAccessRequestInfo>> getGrantAccessRequestInfoFunc)
		{
			try
			{
				OperationResult<GrantAccessRequestInfo> grantAccessRequestInfoResult = getGrantAccessRequestInfoFunc();
				if (grantAccessRequestInfoResult.IsSuccessful)
				{
					return grantAccessRequestInfoResult;
				}

			}
			catch (Exception e)
			{
				exceptionLogger.Log(e, true, false);
			}

			return OperationResult.Successful<GrantAccessRequestInfo>();
		}

		/// <summary>
		/// The path runs innermost first. For example, a Folder gives [folder, GetFolderPath
		/// entries, cabinet, repository root].
		/// </summary>
		public OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem)
		{
			List<NdPathItem> itemPath = new List<NdPathItem>();

			// A null item, or one whose type can't be a recent location, gives an empty,
			// successful path.
			if (storageItem.NullCheck(s => s.ItemType.CanBeRecentLocation()) != true)
			{
				return OperationResult.Successful(itemPath);
			}

			OperationResult<CabinetInfo> cabinetOperationResult = GetStorageItemCabinetInfo(storageItem);

			// Without a cabinet the path can't be anchored, so the cabinet result's state is
			// returned with the empty list.
			if (!cabinetOperationResult.HasResult)
			{
				return cabinetOperationResult.WithResult(itemPath);
			}

			CabinetInfo cabinetInfo = cabinetOperationResult.Result;
			OperationResult<List<NdPathItem>> storageItemPathOperationResult = OperationResult.Successful<List<NdPathItem>>();

			// A cabinet item gets no item entry or ancestors, because the cabinet entry added
			// below already represents it.
			if (!storageItem.ItemType.IsCabinet())
			{
				itemPath.Add(new NdPathItem(storageItem));

				switch (storageItem.ItemType)
				{
					case StorageItemType.Folder:
						storageItemPathOperationResult = GetFolderPath(storageItem.Id, cabinetInfo.Id);
						break;
					case StorageItemType.MyProfileSection:
						OperationResult<MembershipModel> membershipOperationResult = GetMembership();

						if (!membershipOperationResult.HasResult)
						{
							// At this point the list holds only the item itself.
							return membershipOperationResult.WithResult(itemPath);
						}

						RepositoryInformation repository = membershipOperationResult.Result.Repositories.FirstOrDefault(m => m.Guid == storageItem.Id);

						// Repositories that aren't found, or whose user type is FileRoom, get no
						// attribute-based ancestors. The initial successful empty result then
						// stands.
						if (repository != null && repository.UserType != UserType.FileRoom)
						{
							storageItemPathOperationResult = GetProfileAttributes(storageItem.Id, storageItem.ItemType)
							.ContinueWith(profile => BuildPathFromAttributes(profile, cabinetInfo.Id));
						}

						break;
					case StorageItemType.LocationDocuments:
						storageItemPathOperationResult = GetDocumentLocations(storageItem.Identifier)
						.ContinueWith(storageLocationAttributes => BuildLocationPath(cabinetInfo.Id, storageLocationAttributes));

						break;
					case StorageItemType.MyProfileFolder:
						storageItemPathOperationResult = GetProfileAttributes(storageItem.Id, storageItem.ItemType)
						.ContinueWith(metadata => BuildMyProfilePath(metadata, cabinetInfo.Id));

						break;
					case StorageItemType.Workspace:
						storageItemPathOperationResult = BuildFavoriteOrRecentWorkspaceNavigationItem(storageItem.Id, cabinetInfo.Id);
						break;
				}

				// Types without a case keep the initial successful result. The null-conditional
				// also covers a branch that produced null.
				if (storageItemPathOperationResult?.HasResult == true)
				{
					itemPath.AddRange(storageItemPathOperationResult.Result);
				}
			}

			itemPath.Add(new NdPathItem(cabinetInfo));
			itemPath.Add(new NdPathItem { Name = cabinetInfo.RepositoryName, Id = cabinetInfo.RepositoryId, Type = StorageItemType.RepositoryRoot });

			// The returned state comes from the ancestor step, so a failed lookup is reported
			// while the path still holds the item, cabinet and root.
			return new OperationResult(storageItemPathOperationResult).WithResult(itemPath);
		}

		/// <summary>
		/// Blank values are dropped, and each value serves as both name and id. Reversing puts the
		/// last attribute first to match the innermost-first order. For example, A="Client", B="",
		/// C="Matter" gives [Matter, Client].
		/// </summary>
		private List<NdPathItem> BuildPathFromAttributes(NdDirectoryMetadata metadata, string cabinetId)
		{
			return metadata.ProfileAttributes
						   .Where(attribute => !string.IsNullOrEmpty(attribute.Value))
						   .Select(attribute => new NdPathItem { Name = attribute.Value, Id = attribute.Value, Type = StorageItemType.MyProfileFolder })
						   .Reverse()
						   .ToList();
		}

		private List<NdPathItem> BuildMyProfilePath(NdDirectoryMetadata metadata, string cabinetId)
		{
			return BuildPathFromAttributes(metadata, cabinetId);
		}

		private List<NdPathItem> BuildLocationPath(string cabinetId, NdDocumentLocations locations)
		{
			// Null lists count as empty. Folders come before workspaces, and the Url becomes each
			// entry's Id.
			return (locations.FolderList ?? new List<NdFolderLocation>())
				   .Select(folder => new NdPathItem { Name = folder.Name, Id = folder.Url, Type = StorageItemType.Folder })
				   .Concat((locations.WorkspaceList ?? new List<NdWorkspaceLocation>()).Select(workspace => new NdPathItem { Name = workspace.Name, Id = workspace.Url, Type = StorageItemType.Workspace }))
				   .ToList();
		}

		public OperationResult<NdDirectoryMetadata> GetMetadata(string cabinetId, List<NdDocumentAttribute> attributes, bool splitAttributeValueToMultiValues = false, bool loadLookupValues = true, CancellationToken token = default(CancellationToken))
		{
			return GetMetadataImpl(cabinetId, attributes, false, splitAttributeValueToMultiValues, loadLookupValues: loadLookupValues, token: token);
		}

		public OperationResult<NdDirectoryMetadata> BuildLocationMetadataBasedOnAttributesCollection(CabinetInfo cabinetInfo, StorageItemType locationType, List<NdDocumentAttribute> attributes, List<NdDocumentAttribute> locationDefaultAttributes)
		{
			// The copy leaves the caller's attributes list untouched, but
			// locationDefaultAttributes is filtered in place below.
			List<NdDocumentAttribute> resultAttributesCollection = new List<NdDocumentAttribute>(attributes);

			OperationResult<List<ProfileAttributeDefinition>> cabinetAttributesCollectionOperationResult = GetCabinetAttributes(cabinetInfo.Id);

			if (!cabinetAttributesCollectionOperationResult.IsSuccessful)
			{
				// If the cabinet's definitions can't be read, that failure is returned as an empty
				// result.
				return cabinetAttributesCollectionOperationResult.ToEmptyResult<NdDirectoryMetadata>();
			}

			List<ProfileAttributeDefinition> cabinetAttributesCollection = cabinetAttributesCollectionOperationResult.Result.ToList();

			// An attribute counts as empty only when its date is DateTime.MinValue and its value
			// is blank.
			resultAttributesCollection.RemoveAll(attribute => attribute.DateValue == DateTime.MinValue && string.IsNullOrWhiteSpace(attribute.Value));
			locationDefaultAttributes.RemoveAll(attribute => attribute.DateValue == DateTime.MinValue && string.IsNullOrWhiteSpace(attribute.Value));

			// A WorkspaceAttributeId of 0 skips this step. Otherwise, attributes defined as the
			// workspace attribute or linked to it are removed for workspace locations.
			if (locationType == StorageItemType.Workspace && cabinetInfo.WorkspaceAttributeId != 0)
			{
				IEnumerable<int> workspaceRelatedAttributeIds = cabinetAttributesCollection.Where(definition => definition.Id == cabinetInfo.WorkspaceAttributeId || definition.LinkedId == cabinetInfo.WorkspaceAttributeId).Select(definition => definition.Id);

				resultAttributesCollection.RemoveAll(attribute => workspaceRelatedAttributeIds.Contains(attribute.Id));
			}

			// Location defaults are added only for ids not already present, so explicit values
			// win. For example, ids {5,7} plus defaults {7,9} give {5,7,9}, with 7 kept from the
			// explicit attributes.
			resultAttributesCollection.AddRange(locationDefaultAttributes.Where(locationAttribute => resultAttributesCollection.All(defaultAttribute => defaultAttribute.Id != locationAttribute.Id)));

			// Source-determined definitions with a nonzero default source are collected, and
			// matching attributes are removed whatever their value.
			IEnumerable<int> determinedByAttributeIds = cabinetAttributesCollection
																  .Where(definition => definition.DefaultSourceId != 0 && definition.DependencyType == NdDependencyType.SourceDetermined)
																  .Select(definition => definition.Id);

			resultAttributesCollection.RemoveAll(attribute => determinedByAttributeIds.Contains(attribute.Id));

			return BuildProfileAttributesWithLoadingDefaultedValues(cabinetInfo, cabinetAttributesCollection, resultAttributesCollection, true);
		}

		public OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
		{
			return restApiFacade.V1.Workspace
								.AddWorkspaceToFavorites(cabinetId, parentAttributeValue, childAttributeValue)
								.ContinueWith(info => CreateStorageItemInfo(info.DocInfo))
								.ContinueWith(info => {
									// Invalidation sits in the last continuation, after the added
									// workspace has been turned into a StorageItemInfo.
									InvalidateFavoriteWorkspaces(cabinetId);
									return info;
								});
		}
	}
}
