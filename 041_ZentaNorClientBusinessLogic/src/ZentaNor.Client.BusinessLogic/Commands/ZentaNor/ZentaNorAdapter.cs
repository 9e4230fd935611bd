/*
 * Part of the ZentaNor adapter that turns REST lookups and client models into the shapes the
 * client and the REST service need. GetFolderPath and GetWorkspacePathItem build navigation paths
 * from folder parents or workspace info. Each workspace entry is passed through
 * BuildWorkspacePathItem, which appends a Recent or Favorite workspaces item when the workspace
 * appears in those lists. Further helpers collect the cabinets of the user's membership, map
 * SortingInfo to REST sorting values, and encode profile attributes for searches and copy
 * requests, all with the id offset of 1000. BuildProfileAttributes assembles cabinet metadata one
 * attribute definition at a time.
 */
namespace ZentaNor.Client.BusinessLogic
{
    using ZentaNor.Client.Common.Contracts.Infrastructure;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;


    using ZentaNor.Decorators.Contract;
    using ZentaNor.Rest.Contracts.Controllers;
    using ZentaNor.Rest.Contracts.Controllers.V1;
    using ZentaNor.Rest.Contracts.Controllers.V2;
    using ZentaNor.Rest.Contracts.Enums.V1;
    using ZentaNor.Rest.Contracts.Enums.V2;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.Rest.Contracts.Models.V1;
    using ZentaNor.Rest.Contracts.Models.V2;

    using Common.Contracts;
    using Common.Contracts.Interfaces;
    using Common.Contracts.Models;
    using Common.Properties;

    using static ZentaNor.Rest.Contracts.Constants.ApplicationConstants;

    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        #region GetFolderPath

        /// <summary>
        /// Builds the breadcrumb for a folder from the parents the REST API returns, mapping each
        /// parent to one or more path items and reversing the list at the end.
        /// </summary>
        private OperationResult<List<NdPathItem>> GetFolderPath(string id, string cabinet)
        {
            var result = new List<NdPathItem>();

            var restFolderResult = restApiFacade.V1.Folder.GetFolderParents(id, true);

            // If the parent lookup gives no result, its status is passed on with an empty path.
            if (!restFolderResult.HasResult)
            {
                return restFolderResult.WithResult(result);
            }

            var operationResult = OperationResult.Successful();
            
            foreach (var folderParent in restFolderResult.Result)
            {
                // Once a workspace lookup fails or an unknown parent type is met, the loop stops,
                // but the items collected so far are still returned with the failing status.
                if (!operationResult.IsSuccessful)
                {
                    break;
                }

                switch (folderParent.ParentType)
                {
                    case NdDocumentParentType.Workspace:
                        // The workspace segment comes back as [workspace, navigation item]. It is
                        // reversed here so that the final reversal of the whole list puts it back
                        // in that order.
                        operationResult = BuildWorkspacePathItem(folderParent.EnvId, cabinet, folderParent.Name).ContinueWith(
                            workspacePath =>
                                {
                                    workspacePath.NullCheck(w =>
                                                                {
                                                                    w.Reverse();
                                                                    result.AddRange(w);
                                                                });
                                });
                        break;
                    case NdDocumentParentType.Folder:
                    case NdDocumentParentType.Cabinet:
                        result.Add(
                            new NdPathItem
                                {
                                    Name = folderParent.Name,
                                    Id = folderParent.EnvId,
                                    Type = folderParent.ParentType == NdDocumentParentType.Cabinet
                                               ? StorageItemType.Cabinet
                                               : StorageItemType.Folder
                                });
                        break;
                    default:
                        // A parent type other than Workspace, Folder or Cabinet fails the whole
                        // path with BadRequest and an empty message.
                        operationResult = new OperationResult(string.Empty, ZentaNor.Rest.Contracts.Enums.OperationStatus.BadRequest);
                        break;
                }
            }

            // Reversing flips the order of the parents as returned. Each workspace segment regains
            // its internal order because it was reversed once already.
            result.Reverse();
            
            return operationResult.WithResult(result);
        }
        #endregion

        #region GetWorkspacePathItem

        /// <summary>
        /// Resolves a workspace from its parent and optional child attribute values, then builds
        /// its path. The workspace's own envelope and owning cabinet are used, not the cabinetId
        /// passed in.
        /// </summary>
        private OperationResult<List<NdPathItem>> GetWorkspacePathItem(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            return restApiFacade.V1.Workspace.GetWorkspaceInfo(cabinetId, parentAttributeValue, childAttributeValue, default(System.Threading.CancellationToken), true).
                                           ContinueWith(workspaceInfo =>
                                                            {
                                                                return BuildWorkspacePathItem(
                                                                    workspaceInfo.DocInfo.Envelope,
                                                                    workspaceInfo.OwnerInfo.Cabinet,
                                                                    workspaceInfo.DocInfo.Name);

                                                            }).
                            ContinueWith(workspacePath => workspacePath.NullCheck(p => new List<NdPathItem>(p), null));
        }

        /// <summary>
        /// Returns a path with the workspace item first, followed by the Recent or Favorite
        /// workspaces item when the workspace is in one of those lists. For example, a recent
        /// workspace gives [workspace, RecentWorkspaces].
        /// </summary>
        private OperationResult<List<NdPathItem>> BuildWorkspacePathItem(
            string workspaceId,
            string cabinet,
            string workspaceName)
        {
            // The navigation lookup runs first, so a failure there is passed on through
            // ContinueWith.
            return BuildFavoriteOrRecentWorkspaceNavigationItem(workspaceId, cabinet).
                ContinueWith(wsPath =>
                                 {
                                     var path = new List<NdPathItem>
                                                    {
                                                        new NdPathItem
                                                            {
                                                                Name = workspaceName,
                                                                Id = workspaceId,
                                                                Type = StorageItemType.Workspace
                                                            }
                                                    };
                                     wsPath.NullCheck(p => path.AddRange(p));

                                     return path;
                                 });
        }

        /// <summary>
        /// Recent is checked before favorites. A workspace in both lists gets only the Recent item,
        /// and the favorites are not requested. A workspace in neither list gives an empty
        /// successful list.
        /// </summary>
        private OperationResult<List<NdPathItem>> BuildFavoriteOrRecentWorkspaceNavigationItem(string workspaceId, string cabinetId)
        {
            var path = new List<NdPathItem>();

            var recentWorkspacesResult = GetRecentWorkspaces(cabinetId);

            if (!recentWorkspacesResult.HasResult)
            {
                // A failed lookup returns its own status with the empty list, so no navigation
                // item is added.
                return recentWorkspacesResult.WithResult(path);
            }

            if (recentWorkspacesResult.Result.Exists(si => si.Id == workspaceId))
            {
                path.Add(
                    new NdPathItem
                        {
                            Type = StorageItemType.RecentWorkspaces,
                            Name = Resources.RecentWorkspacesTitle,
                            Id = RecentWorkspacesItemId
                        });
            
                return OperationResult.Successful(path);
            }

            var favWorkspacesResult = GetFavoriteWorkspaces(cabinetId);

            if (!favWorkspacesResult.HasResult)
            {
                return favWorkspacesResult.WithResult(path);
            }

            if (favWorkspacesResult.Result.Exists(si => si.Id == workspaceId))
            {
                path.Add(
                    new NdPathItem
                        {
                            Type = StorageItemType.FavoriteWorkspaces,
                            Name = Resources.FavoriteWorkspacesTitle,
                            Id = FavoriteWorkspacesItemId
                        });

                return OperationResult.Successful(path);
            }

            return OperationResult.Successful(path);
        }
        #endregion

        #region GetUserCabinets

        private OperationResult<List<CabinetInfo>> GetUserCabinets()
        {
            // Repositories whose Guid equals the user's own Guid are excluded. The cabinets of
            // every other repository are flattened into one list, each tagged with its
            // repository's Guid and name. When Repositories is null, the result list is null.
            return GetMembershipImpl().ContinueWith(membership => membership.Repositories?.Where(repository => repository.Guid != membership.UserInfo.Guid)
                                                                            .SelectMany(repository => repository.Cabinets.Select(cabinet => Extensions.CabinetInfoExtensions.ConvertToCabinetInfo(cabinet, repository.Guid, repository.Name)))
                                                                            .ToList());
        }
        #endregion

        #region Search

        // Returns tuple of parent and child attribute values 
        private Tuple<string, string> GetWorkspaceAttributesValues(NdDirectoryMetadata metadata, CabinetInfo cabinet)
        {
            var list = new List<ProfileAttribute>();

            var attributeId = cabinet.WorkspaceAttributeId;

            // Determine attribute that is mapped cabinet.WorkspaceAttributeId
            var currentAttribute = metadata.ProfileAttributes.Single(a => a.Id == attributeId);

            // Follows LinkedId from the workspace attribute up to its ancestors. The chain ends at
            // a LinkedId of zero or below, or when the linked id matches no attribute.
            while (currentAttribute != null)
            {
                list.Add(currentAttribute);

                // Continue until there are parents
                if (currentAttribute.Definition.LinkedId <= 0)
                {
                    break;
                }

                attributeId = currentAttribute.Definition.LinkedId;

                currentAttribute = metadata.ProfileAttributes.FirstOrDefault(a => a.Id == attributeId);
            }

            // Because we need to start from top ancestor
            list.Reverse();

            // Only the first two values are used. For example, attribute 5 linked to 3, where 3
            // has LinkedId 0, gives the list [3, 5] and returns (value of 3, value of 5). A chain
            // of one returns a null child value.
            var values = list.Select(a => a.Value).ToList();

            return Tuple.Create(values.FirstOrDefault(), values.Skip(1).FirstOrDefault());
        }
        #endregion

        /// <summary>
        /// Null input gives null. ListSortDirection.Descending maps to Desc, and any other value
        /// maps to Asc.
        /// </summary>
        private SortingDirection? GetSortingDirection(SortingInfo sortingInfo)
        {
            if (sortingInfo == null) 
            {
                return null;
            }

            try
            {
                return sortingInfo?.SortDescending == System.ComponentModel.ListSortDirection.Descending ? SortingDirection.Desc : SortingDirection.Asc;
            }
            catch (Exception ex)
            {
                // The failure is logged and the caller gets null, so sorting is left unspecified.
                this.exceptionLogger.Log(ex, true, false);

                return null;
            }
        }

        /// <summary>
        /// Passes the raw numeric field through, or null when there is no SortingInfo or no field.
        /// </summary>
        private int? GetSortingField(SortingInfo sortingInfo)
        {
            if (sortingInfo == null || !sortingInfo.SortField.HasValue)
            {
                return null;
            }
            return sortingInfo?.SortField;
        }

        /// <summary>
        /// Builds the REST sorting object, or null when there is no SortingInfo.
        /// </summary>
        private Sorting GetSorting(SortingInfo sortingInfo)
        {
            if (sortingInfo == null) 
            {
                return null;
            }

            try
            {
                // Enum.ToObject does not reject numbers outside QueryField. A missing SortField
                // makes .Value throw, which is caught below, so the result is null.
                return new Sorting
                           {
                               Field = (QueryField)Enum.ToObject(typeof(QueryField), sortingInfo.SortField.Value),
                               Direction = sortingInfo?.SortDescending == System.ComponentModel.ListSortDirection.Descending
                                               ? SortingDirection.Desc
                                               : SortingDirection.Asc
                           };
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex, true, false);

                return null;
            }
        }

        // Returns string that is formed from ProfileAttributes in format required by ZentaNor 
        // 1003:\"val3\" - val3 value of the attribute with id \"1003\"
        private string CreateCustomAttributeString(IEnumerable<ProfileAttribute> attributes)
        {
            // Null or empty input gives null. Input where every attribute is inactive gives an
            // empty string instead.
            if (attributes == null || !attributes.Any())
            {
                return null;
            }

            var sb = new StringBuilder();

            foreach (var attribute in attributes)
            {
                // Inactive attributes are left out of the query entirely.
                if (!attribute.IsActive)
                {
                    continue;
                }

                string value;
                switch (attribute.Definition.Type)
                {
                    case NdAttributeType.DateTime:
                        // The value is parsed with invariant culture and converted to UTC before
                        // the time is dropped, so a time with an offset near midnight can land on
                        // the neighbouring day. Unparseable text becomes an empty value.
                        if (DateTime.TryParse(
                            attribute.Value, 
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.AdjustToUniversal, 
                            out var time))
                        { 
                            value = time.Date.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            value = string.Empty;
                        }

                        break;
                    case NdAttributeType.Large:
                        var v = attribute.Value ?? string.Empty;
                        // Platform line breaks become a single carriage return, so on Windows each
                        // CRLF becomes CR.
                        value = v.Replace(Environment.NewLine, "\r");
                        break;
                    default:
                        value = attribute.Value;
                        break;
                }

                if (sb.Length > 0)
                {
                    sb.Append(",");
                }

                // Attribute ids are sent with 1000 added. CreateCustomAttribute uses the same
                // offset.
                const int offset = 1000;

                // For example, attribute id 3 with value abc gives 1003:"abc". A null value is
                // written as an empty string by string.Format, and entries are joined with commas.
                sb.Append(string.Format("{0}:\"{1}\"", attribute.Id + offset, value)); 
            }

            return sb.ToString();
        }

        /// <summary>
        /// Fills a copy request from the request data, stamping the creation and modification
        /// fields with one current date and the given user name.
        /// </summary>
        private CopyDocumentRequest BuildCopyDocumentRequest(CopyDocumentRequestData copyDocumentRequestData, string userName)
        {
            var currentDate = dateTimeHelper.GetCurrentDate();
            
            // When the destination envelope id equals the cabinet id, an empty envelope id is
            // sent, so the copy targets the cabinet itself. NewProfile stays null when no profile
            // attributes are given.
            var model = new CopyDocumentRequest
                        {
                            DestinationCabId = copyDocumentRequestData.DestinationCabId,
                            DestinationEnvId = string.Equals(copyDocumentRequestData.DestinationCabId, copyDocumentRequestData.DestinationEnvId) ? string.Empty : copyDocumentRequestData.DestinationEnvId,
                            DocumentVersion = copyDocumentRequestData.DocumentVersion,
                            NewName = copyDocumentRequestData.NewDocumentName,
                            Created = currentDate,
                            CreatedBy = userName,
                            Modified = currentDate,
                            ModifiedBy = userName,
                            AddToRecent = true,
                            IndexPriority = CopyDocumentIndexPriority,
                            NewProfile = copyDocumentRequestData.ProfileAttributes?.Select(i => this.CreateCustomAttribute(i)).ToList()
                        };
            return model;
        }

        /// <summary>
        /// Converts one profile attribute into the REST custom attribute, offsetting the id by 1000
        /// as in CreateCustomAttributeString.
        /// </summary>
        private CustomAttribute CreateCustomAttribute(ProfileAttribute attribute)
        {
            var attr = attribute.ToNdDocumentAttribute(false, true);

            var list = new List<string>();

            // Dates are sent in the round-trip "O" format. An empty string is sent when the
            // attribute could not be converted.
            if(attribute.Definition.Type == NdAttributeType.DateTime)
            {
                list.Add(attr?.DateValue.ToString("O") ?? string.Empty);
            }
            else if(attr?.Values?.Any() == true)
            {
                list.AddRange(attr.Values);
            }
            else
            {
                list.Add(attribute.Value);
            }

            var nad = new CustomAttribute { Id = attribute.Id + 1000, Value = list };

            return nad;
        }

        /// <summary>
        /// Builds the cabinet's metadata by turning each definition into a profile attribute,
        /// matched against the given document attributes and the cabinet's repository.
        /// </summary>
        private OperationResult<NdDirectoryMetadata> BuildProfileAttributes(
            CabinetInfo cabinetInfo,
            IEnumerable<ProfileAttributeDefinition> definitionsAttributes,
            List<NdDocumentAttribute> attributes,
            bool loadLookupValues,
            System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
        {
            var profileAttributeDefinition = new NdDirectoryMetadata
                                                 {
                                                     CabinetId = cabinetInfo.Id,
                                                     ProfileAttributes = new List<ProfileAttribute>()
                                                 };

            foreach (var attributeDefinition in definitionsAttributes)
            {
                // On cancellation the loop stops, and the partly filled metadata is returned the
                // same way a complete one is.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                var profileAttributeResult = this.BuildProfileAttribute(
                    attributeDefinition,
                    attributes,
                    cabinetInfo.RepositoryId,
                    loadLookupValues,
                    token);

                // The first failing attribute aborts the build, and its status is returned with an
                // empty result.
                if (!profileAttributeResult.IsSuccessful)
                {
                    return profileAttributeResult.ToEmptyResult<NdDirectoryMetadata>();
                }

                profileAttributeDefinition.ProfileAttributes.Add(profileAttributeResult.Result);
            }

            return profileAttributeDefinition.ToOperationResult();
        }
    }
}
