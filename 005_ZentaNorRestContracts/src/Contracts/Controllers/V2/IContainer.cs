using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    public interface IContainer
    {
        /// <summary>
        /// Returns a list of containers that match the specified search criteria. This list may include folders, workspaces, or collaboration spaces
        /// </summary>
        OperationResult<SearchListViewResponse> Search(SearchRequest request, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Determines if a container ID is a folder 
        /// Any errors from containers that exist will use the same return codes from the Content API.
        /// If the container does not exist an HTTP 404 error will be given. 
        /// </summary>
        OperationResult<DocumentModel> Info(string containerId, IEnumerable<OptionalAttributes> attributesToReturn, string parentId = null, System.Threading.CancellationToken token = default);

        /// <summary>
        ///  Returns folder or workspaces under the specified folder or workspace.
        ///  This method does not support returning sub containers for Collaboration Spaces.
        /// </summary>
        /// <param name="containerId">the ID of the container to use for the query</param>
        /// <param name="recursive">specify whether to perform a recursive search of sub containers of the specified container.</param>
        /// <param name="max"> specify the maximum number of containers to return.</param>
        /// <param name="skipToken">an opaque token that is used to skip results when a previous query returned only a page of results.</param>
        OperationResult<ListViewResponse> GetSubContainers(string containerId, bool recursive, int max, string skipToken, System.Threading.CancellationToken token = default);

        /// <summary>
        /// list documents and sub containers in a container.
        /// </summary>
        /// <param name="top"> maximum number of items to be listed in an unpaginated call</param>
        /// <param name="skiptoken">uniquely generated GUID used to get partial query results from previous queries</param>
        /// <param name="attributeIds">array of specific profile attribute ids to return in the original record format</param>
        /// <param name="filterExtensions">list of file extensions to use with the type filter</param>
        /// <param name="filterType">the type of filter to apply to file extensions. If <paramref name="filterExtensions"/> is empty, the 
        /// filter is not applied and all files are returned.</param>
        /// <param name="select">Specifies which Net-Document attributes to return.</param>
        /// <param name="sortingField"> field used to sort the response; <paramref name="sortingDirection"/> should also be set</param>
        /// <param name="sortingDirection">method to sort the response</param>
        OperationResult<ListViewResponse> GetContent(string containerId, int? top, string skiptoken, IEnumerable<int> attributeIds, IEnumerable<string> filterExtensions, FilterType filterType = FilterType.IncludeOnly, IList<OptionalAttributes> select = null, int? sortingField = null, SortingDirection? sortingDirection = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// return summary information about all of the sub containers of a container.
        /// This includes a paged list of folders and or workspaces as well as the container itself.
        /// Attribute profiles may also be included but these will be limited to the sub containers that are returned.
        /// </summary>
        OperationResult<ListViewResponse> GetContainerSummaryContainers(string containerId, ListViewRequest listViewRequest, IList<OptionalAttributes> select = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// allows a user to change the name, description, or sort order of the container, change container info propagation, or whether it is recursive.
        /// </summary>
        /// <param name="name">updates the original folder (container) name</param>
        /// <param name="description">update for the original folder description</param>
        /// <param name="orderBy">sort order for folder content</param>
        /// <param name="select">Specifies which Net-Document attributes to return.</param>
        /// <param name="option">the update options</param>
        OperationResult<ListViewResponse> UpdateContainerInfo(string containerId, string name, string description, string orderBy, IList<OptionalAttributes> select = null, ContainerOptions option = ContainerOptions.None);

        /// <summary>
        /// deletes a container.  'DeleteOption' field may be used to determine if a container should be ready for hard delete, deleted immediately or unfiled.
        /// </summary>
        OperationResult<DeleteResponse> DeleteContainer(string id, DeleteOption deleteOption = DeleteOption.UnfileContent);

        /// <summary>
        ///  returns a list of permissions for the specified container
        /// </summary>
        OperationResult<System.Collections.Generic.List<ContainerPermission>> Access(string containerId, string userId, System.Threading.CancellationToken token = default);

        /// <summary>
        /// This method returns the ancestors of either a container or a document.
        /// The output will include a list of profiles for each of the parent containers
        /// as well as the profiles of each indexed property in the parent container. For much larger result sets, most users should use GetSubContainers method
        /// </summary>
        /// <param name="parentLocationId">if the ancestry path should be the path of a workspace rather than a document or folder, the parentLocationId should be set to the container id associated with the workspace's parent location which is needed to discover the workspace's specific path. Also, the containerId needs to be set to the container Id of the workspace.</param>
        OperationResult<System.Collections.Generic.List<BasicContainerInformation>> GetAncestry(string containerId, string parentLocationId = null);
        /// <summary>
        /// Provides attribute information of a container.
        /// </summary>
        /// <param name="containerId">Required ID of the Container</param>
        /// <param name="attributesString">Optional, Comma-Seperated String of Attributes to Update</param>
        /// <param name="name">Optional Container Name</param>
        /// <param name="attributesToReturn">Optional Attributes to Return</param>
        OperationResult<DocumentModel> SetContainerInfo(string containerId,
                                                                                       string attributesString,
                                                                                       string name,
                                                                                       IEnumerable<OptionalAttributes> attributesToReturn);

        /// <summary>
        /// Returns the access control list (ACL) for the container changing as specified by developer profile information.
        /// All ACL's including those inherited from a parent container are returned.For example, in a standard repository set,
        /// the email feature adds an additional ACL for the email users to a container.
        /// When you call this method, this ACL is returned with the valid values of the editinstance, inherited 
        /// and location flags for the ACL to help with the construction of the ACL of interest.
        /// </summary>
        OperationResult<AclInheritanceResponse> GetInheritedACL(string containerId,
                                                                                               IList<ProfileValue> attributes,
                                                                                               System.Threading.CancellationToken token = default);

    }
}
