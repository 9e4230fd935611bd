using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// V2 user contract; it shares its name with the V1 IUser, so files importing both namespaces
    /// must qualify it. GetFavorites and GetRecentLocations cover all of the user's cabinets when
    /// cabinetId is null. GetFavorites pages with top and an opaque skipToken. PostFavorites takes
    /// action and sort as plain strings, so values such as replace, append or FileDateDescending
    /// are not checked at compile time. An envelopeId of Favorites replaces the user's existing
    /// favorites and then requires userId. insertAfter must name an existing container in
    /// Favorites, and insertAt is a zero-based position. GetNdClickSessionValue returns a state
    /// value that must accompany every later call in that session. GetAdvancedAuthenticationEnabled
    /// reports whether the user must sign in with two-factor authentication.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// this method will return the default template for a user on a specified cabinet
        /// </summary>
        /// <param name="cabinetId">ID of the cabinet</param>
        OperationResult<System.Collections.Generic.List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, System.Threading.CancellationToken token = default);

        /// <summary>
        /// This method returns a list of cabinets that a user has access to.
        /// </summary>
        /// <returns> If the request is successful, this method will return an 
        /// OK (200) status code with a message body containing a JSON-formatted 
        /// collection of Mem​bership objects.</returns>
        /// <param name="select">For any paged list query results, the fields may be specified by this parameter.</param>
        OperationResult<MembershipModel> GetMembership(IList<OptionalAttributes> select = null, IEnumerable<Enums.V2.Membership> membership = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns a list of recent workspaces.
        /// </summary>
        /// <param name="cabinetId">the ID of the cabinet that the user has permissions on.</param>
        /// <param name="select">Specifies which Net-Document attributes to return.</param>
        OperationResult<ListViewResponse> GetRecentWorkspaces(string cabinetId = null, IList<OptionalAttributes> select = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns a list of favorites (folders or documents) in specific or all cabinets.
        /// </summary>
        /// <param name="select">Specifies which Net-Document attributes to return.</param>
        /// <param name="cabinetId">the ID of a cabinet for which favorites will be returned. If not specified, all user's favorites is returned.</param>   
        /// <param name="top">the maximum items to be returned.</param> 
        /// <param name="skipToken">an opaque token that is used to skip results when a previous query returned only a page of results.</param> 
        OperationResult<ListViewResponse> GetFavorites(IList<OptionalAttributes> select, IEnumerable<string> filterExtensions, FilterType filterType, string cabinetId = null, int? top = null, string skipToken = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns a list of recent locations.
        /// </summary>
        /// <param name="cabinetId">the ID of the cabinet for which recent locations will be returned. If not specified, all user's recent locations is returned.</param>
        /// <param name="select">Specifies which Net-Document attributes to return.</param>
        OperationResult<ListViewResponse> GetRecentLocations(IList<OptionalAttributes> select, string cabinetId = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Provides the ability to insert passed in ID lists into index containers.
        /// </summary>
        /// <param name="action">'replace' will take the collection of document IDs that are passed in and 
        /// completely replace the existing collection in the ZentaNor vault with the new collection of IDs.
        /// 
        /// 'append' will take the collection of document IDs that are passed in and replace the existing 
        /// collection in the ZentaNor vault with the new collection of IDs.</param>
        /// <param name="envelopeId">envelopeId will be used to as the unique ID in the ZentaNor vault. 
        /// </param> If the envelope ID is 'Favorites', the data will be replace the user's existing Favorites.
        /// <param name="userId">Required for the Favorites envelope ID used with this method.</param>
        /// <param name="category">Used in the Email Client Where is refers to categories respective of email, such as email, contact or calendar or the names of a collaboration space.</param>
        /// <param name="insertAfter">must be a container id of an existing item that is a dictionary in Favorites.
        ///  The list of IDs that are passed are inserted after the passed-in ID.</param>
        /// <param name="insertAt">inserts the list after the first item in the container.  The value passed in is the zero-based index of where you want the items inserted.  
        /// We do recommend you change the key to a value that is distinct to your appl</param>
        /// <param name="sort">sorts Favorites. The value passed in may be one of 4 values: Alphabetical FoldersFirst, File-
        /// Name FilesFirst, FileDateAscending or FileDateDescending. The fourth value, Default, will
        /// return the user Favorites in their custom sort order as dictated by the client application.</param>
        OperationResult PostFavorites(string action, string envelopeId, string userId = null, string category = null, string insertAfter = null, int? insertAt = null, string sort = null, System.Threading.CancellationToken token = default);

        /// <summary>
        /// gets a value indicating whether the user is required to use two-factor authentication
        /// to log in
        /// </summary>
        OperationResult<bool> GetAdvancedAuthenticationEnabled(System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns information on the current ndClick session. The 'state' parameter with
        /// guid should be provided for all subsequent calls
        /// </summary>
        /// <param name="eId">the document identifier</param>  
        /// <returns>body containing attributes of ndClick session including its state value. Use
        /// state for all subsequest calls</returns>
        OperationResult<NdSessionValueInfo> GetNdClickSessionValue(string eId, System.Threading.CancellationToken token = default);
    }
}
