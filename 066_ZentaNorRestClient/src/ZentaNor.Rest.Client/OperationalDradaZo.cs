/*
 * Talks to the ZentaNor REST API over one HttpClient and turns every answer into an
 * OperationResult rather than an exception. Initialize builds the handler chain, the base
 * addresses and the User-Agent header, and must run before any call. The public methods then only
 * build an address, with Path, Query, ListQuery or DocumentContentQuery joined onto BaseUri by
 * Url, plus an optional form or body. All of them end in Send, which adds the bearer or Basic
 * header, blocks on the async send, and maps success, HTTP failure, cancellation and network
 * errors to a status. The access token, cookie container and tracing flag are instance state read
 * on each request, while the trace source is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZentaNor.Rest.Client.Common;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;
using ZentaNor.Rest.Client.Extensions;
using ZentaNor.Rest.Client.Helpers;
using ZentaNor.Rest.Client.Security;
using ZentaNor.Rest.ContentServerHandler;

namespace ZentaNor.Rest.Client
{
    /// <summary>
    /// ZentaNor API client whose calls answer with an <see cref="OperationResult"/> instead of throwing.
    /// </summary>
    public class OperationalDradaZo : IOperationalDradaZo
    {
        /// <summary>
        /// Sent as User-Agent when Initialize gets a blank one, and used by the two-argument
        /// constructor.
        /// </summary>
        private const string DefaultUserAgent = "ZentaNor.Rest.Client";
        private const string BearerScheme = "Bearer";
        private const string BasicScheme = "Basic";
        /// <summary>
        /// Keys of request properties that UpdateDocumentVersion sets and OnHttpSendProgress reads
        /// to tell which upload a progress event belongs to; both sides must use the same keys.
        /// </summary>
        private const string EnvelopeIdProperty = "EnvelopeId";
        private const string VersionNumberProperty = "VersionNumber";
        /// <summary>
        /// Name of the attribute group asked for in most $select options.
        /// </summary>
        private const string StandardAttributes = "standardAttributes";
        /// <summary>
        /// OData-style filter on four extensions, used instead of the caller's document type filter
        /// when only folders are listed.
        /// </summary>
        private const string FolderExtensionsFilter = "extension eq ndfld or extension eq ndws or extension eq ndsq or extension eq ndflt";

        /// <summary>
        /// Static, so all instances write to the same trace source; Trace writes to it only when
        /// the instance has tracing enabled.
        /// </summary>
        private static readonly TraceSource traceSource = new TraceSource("ZentaNor.Rest.Client");

        /// <summary>
        /// Null until Initialize runs, so every call needs Initialize first.
        /// </summary>
        private HttpClient client;
        /// <summary>
        /// Shared with the HTTP handler, so cookies set by the server are sent back on later calls
        /// and ExpireBaseUriCookies can reach them.
        /// </summary>
        private CookieContainer cookies;
        private bool isTracingEnabled;
        /// <summary>
        /// Read on every Send rather than set on the client's default headers, so SetAuthorization
        /// takes effect from the next request.
        /// </summary>
        private string accessToken;

        /// <summary>
        /// Leaves the client unbuilt; Initialize must be called before any request.
        /// </summary>
        public OperationalDradaZo()
        {
        }

        /// <param name="accessToken">Bearer token used for authorization in API calls.</param>
        /// <param name="hostName">ZentaNor host.</param>
        public OperationalDradaZo(string accessToken, string hostName)
        {
            // Uses the default proxy settings, no tracing, a fresh cookie container and the
            // default agent.
            Initialize(accessToken, hostName, ProxySettings.DefaultSettings, false, new CookieContainer(), DefaultUserAgent);
        }

        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        public string Host { get; private set; }

        public Uri BaseUri { get; private set; }

        protected Uri V2BaseUri { get; private set; }

        public void Initialize(string accessToken, string hostName, ProxySettings proxySettings, bool tracingEnabled,
            CookieContainer cookieContainer, string userAgent, bool useContentServer = false, bool useApiPrefix = true)
        {
            Host = hostName;
            // Every address built by Url starts from this base; its format comes from
            // NdApiUrlFormatHelper.
            BaseUri = new Uri(NdApiUrlFormatHelper.GetUrlForHost(hostName, useApiPrefix));
            V2BaseUri = new Uri(BaseUri, "../v2/");
            isTracingEnabled = tracingEnabled;
            // A null container falls back to a new one, so the handler and ExpireBaseUriCookies
            // always have one.
            cookies = cookieContainer ?? new CookieContainer();

            // Null proxy settings mean the default settings.
            var clientHandler = ProxySettings.GetProxyHandler(ProxySettings.GetWebProxyFromSettings(proxySettings ?? ProxySettings.DefaultSettings));
            // The same container is kept in the cookies field, so both see the same cookies.
            clientHandler.CookieContainer = cookies;
            HttpMessageHandler handler = clientHandler;
            // From the outside in, the chain is the progress handler, then the optional content
            // server handler, then the proxy-aware client handler that makes the network call.
            if (useContentServer)
            {
                // Asks for an info request and a version-specific retry every time, and for
                // tracing only when this client traces.
                handler = new ContentServerDelegatingHandler(ContentServerDelegatingHandlerOptions.InfoRequestRequired
                    | ContentServerDelegatingHandlerOptions.NewVersionSpecificRetryCallRequired
                    | (tracingEnabled ? ContentServerDelegatingHandlerOptions.TracingEnabled : ContentServerDelegatingHandlerOptions.None))
                {
                    InnerHandler = handler
                };
            }

            var progressHandler = new ProgressMessageHandler(handler);
            // Subscribed on the outermost handler, so upload progress of request bodies reaches
            // OnHttpSendProgress.
            progressHandler.HttpSendProgress += OnHttpSendProgress;
            client = new HttpClient(progressHandler);
            // TryAddWithoutValidation keeps an agent string that the strict header parser would
            // reject.
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", string.IsNullOrWhiteSpace(userAgent) ? DefaultUserAgent : userAgent);
            // Only stores the token; Send applies it per request.
            SetAuthorization(accessToken);
        }

        public void SetAuthorization(string accessToken)
        {
            // There is no check here: a null or empty token makes Send send no Authorization
            // header unless the call gives its own.
            this.accessToken = accessToken;
        }

        /// <summary>Expires the cookies of the API host, so that the next call gets a new session.</summary>
        public void ExpireBaseUriCookies()
        {
            // Only cookies the container matches to BaseUri are marked; cookies held for other
            // addresses stay as they are.
            foreach (Cookie cookie in cookies.GetCookies(BaseUri))
            {
                cookie.Expired = true;
            }
        }

        #region OAuth

        /// <summary>
        /// Form fields of the OAuth authorization code grant.
        /// </summary>
        public OperationResult<NdRefreshTokenResponse> ObtainTokensByCode(string code, string redirectUrl, string ndAppId, string ndAppSecret)
        {
            return ObtainTokens(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", redirectUrl }
            }, ndAppId, ndAppSecret);
        }

        /// <summary>
        /// Form fields of the refresh token grant; no scope is sent.
        /// </summary>
        public OperationResult<NdRefreshTokenResponse> ObtainTokensByRefreshToken(string refreshToken, string ndAppId, string ndAppSecret)
        {
            return ObtainTokens(new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", refreshToken }
            }, ndAppId, ndAppSecret);
        }

        private OperationResult<NdRefreshTokenResponse> ObtainTokens(Dictionary<string, string> parameters, string ndAppId, string ndAppSecret)
        {
            // HTTP Basic credentials: the app id and secret joined by a colon, then Base64-encoded
            // from their ASCII bytes.
            var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(ndAppId + ":" + ndAppSecret));
            // The explicit Basic header overrides the bearer token in Send, and no cancellation
            // token is used. A 400 with a rejected grant comes back as Unauthorized through
            // GetStatus.
            return Send<NdRefreshTokenResponse>(HttpMethod.Post, Url("OAuth"), new FormUrlEncodedContent(parameters), null,
                authorization: new AuthenticationHeaderValue(BasicScheme, credentials));
        }

        #endregion

        #region User

        public OperationResult<NdUserInfo> GetUserInfo(string id = null)
        {
            // A blank id gives User/info; otherwise the address is User/{id}/info.
            return CallService<NdUserInfo>(string.IsNullOrWhiteSpace(id) ? Url("User", "info") : Url("User", id, "info"), null);
        }

        public OperationResult<NdList[]> GetUserHomePage(string documentTypeFilter)
        {
            // The home page answers with an array of lists; the type filter is applied and
            // foldersOnly is false.
            return CallService<NdList[]>(Url(ListQuery(Path("User", "homePage"), documentTypeFilter, false)), null);
        }

        public OperationResult<NdList> GetUserRecentlyOpenedDocuments(string documentTypeFilter)
        {
            return CallService<NdList>(Url(ListQuery(Path("User", "recentlyOpenedDocs"), documentTypeFilter, false)), null);
        }

        public OperationResult<NdList> GetUserRecentlyEditedDocuments(string documentTypeFilter)
        {
            return CallService<NdList>(Url(ListQuery(Path("User", "recentlyEditedDocs"), documentTypeFilter, false)), null);
        }

        public OperationResult<NdList> GetUserRecentlyAddedDocuments(string documentTypeFilter)
        {
            return CallService<NdList>(Url(ListQuery(Path("User", "recentlyAddedDocs"), documentTypeFilter, false)), null);
        }

        public OperationResult<NdCabinetInfo[]> GetUserCabinets()
        {
            return CallService<NdCabinetInfo[]>(Url("User", "cabinets"), null);
        }

        public OperationResult<NdList> GetUserRecentWorkspaces(string cabinetId)
        {
            // The cabinet id goes into an OData filter value, which Query escapes with the rest of
            // the value; the favorites call below does the same.
            return CallService<NdList>(Url(Query(Path("User", "wsRecent"), "$select", StandardAttributes, "$filter", "cabinet eq " + cabinetId)), null);
        }

        public OperationResult<NdList> GetUserFavoriteWorkspaces(string cabinetId)
        {
            return CallService<NdList>(Url(Query(Path("User", "wsFav"), "$select", StandardAttributes, "$filter", "cabinet eq " + cabinetId)), null);
        }

        public OperationResult AddWorkspaceToFavorites(string id)
        {
            // A form post to Workspace whose action field picks the operation;
            // AddWorkspaceToRecent differs only in that field.
            return PostToService<object>(Url("Workspace"), new Dictionary<string, string> { { "action", "addToFavorites" }, { "id", id } }, null);
        }

        public OperationResult AddWorkspaceToRecent(string id)
        {
            return PostToService<object>(Url("Workspace"), new Dictionary<string, string> { { "action", "addToRecent" }, { "id", id } }, null);
        }

        #endregion

        #region Cabinets, repositories and groups

        public OperationResult<NdCabinetInfo> GetCabinetInfo(string id, CancellationToken? token = null)
        {
            return CallService<NdCabinetInfo>(Url("Cabinet", id, "info"), token);
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string id)
        {
            return CallService<NdCabinetSettings>(Url("Cabinet", id, "settings"), null);
        }

        public OperationResult<NdCustomAttrInfo[]> GetCabinetAttributes(string parentCabinetId, CancellationToken? token = null)
        {
            return CallService<NdCustomAttrInfo[]>(Url("Cabinet", parentCabinetId, "customAttributes"), token);
        }

        public OperationResult<NdList> GetCabinetFolders(string parentCabinetId)
        {
            return CallService<NdList>(Url(Query(Path("Cabinet", parentCabinetId, "folders"), "$select", StandardAttributes)), null);
        }

        public OperationResult<NdDocumentPermission[]> GetCabinetMembership(string id, CancellationToken? token = null)
        {
            return CallService<NdDocumentPermission[]>(Url("Cabinet", id, "membership"), token);
        }

        public OperationResult<NdSecurityTemplate[]> GetCabinetSecurityTemplates(string cabinetId)
        {
            return CallService<NdSecurityTemplate[]>(Url("Cabinet", cabinetId, "securityTemplates"), null);
        }

        public OperationResult<NdProfileTemplate[]> GetCabinetProfileTemplates(string cabinetId)
        {
            return CallService<NdProfileTemplate[]>(Url("Cabinet", cabinetId, "profileTemplates"), null);
        }

        public OperationResult<NdRepositoryInfo> GetRepositoryInfo(string repositoryId)
        {
            return CallService<NdRepositoryInfo>(Url("Repository", repositoryId, "info"), null);
        }

        public OperationResult<NdRepositoryGroupList> GetRepositoryGroups(string repositoryId,
            OptionalNdRequestField<int> maxItemCount = default, OptionalNdRequestField<bool> urlEncode = default,
            string skipToken = null, bool errorIfNotFound = false, CancellationToken? cancellationToken = null)
        {
            // returnInfo=true is always sent, and the optional fields follow only when set, so an
            // unset field never appears in the address.
            var query = new List<string> { "returnInfo", "true" };
            if (maxItemCount.IsSet)
            {
                query.AddRange(new[] { "$top", maxItemCount.Value.ToString() });
            }

            if (urlEncode.IsSet)
            {
                // Written as lower-case true or false, because bool.ToString gives True or False.
                query.AddRange(new[] { "urlEncode", urlEncode.Value ? "true" : "false" });
            }

            if (!string.IsNullOrEmpty(skipToken))
            {
                // Example: maxItemCount Set(50) and skipToken abc give
                // returnInfo=true&$top=50&$skiptoken=abc after the path.
                query.AddRange(new[] { "$skiptoken", skipToken });
            }

            var result = CallService<NdRepositoryGroupList>(Url(Query(Path("Repository", repositoryId, "groups"), query.ToArray())), cancellationToken);
            // A not-found answer becomes a success with empty Items and Groups unless the caller
            // asked for the error; any other status is returned as it is.
            return !errorIfNotFound && result.Status == OperationStatus.EntityNotFound
                ? OperationResult.Successful(new NdRepositoryGroupList { Items = new string[0], Groups = new NdUserGroup[0] })
                : result;
        }

        public OperationResult<NdUserInfo[]> GetGroupMembers(string groupId, CancellationToken? cancellationToken = null)
        {
            return CallService<NdUserInfo[]>(Url("Group", groupId, "members"), cancellationToken);
        }

        public OperationResult<NdLookupList> GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int skip, int top)
        {
            // A blank parent value leaves the path at attributes/{repositoryId}/{attributeId};
            // otherwise the value, as encoded by UrlEncodingHelper, is appended as one more
            // segment.
            var path = string.IsNullOrWhiteSpace(parentAttributeValue)
                ? Path("attributes", repositoryId, attributeId.ToString())
                : Path("attributes", repositoryId, attributeId.ToString(), UrlEncodingHelper.GetUrlEncodedAttributeValue(parentAttributeValue));
            // Fixed column selection and paging, with $filter added after them only when given:
            // skip 20 and top 10 give $top=10&$skip=20.
            var query = new List<string> { "$select", "description,parent,defaulting,closed", "$top", top.ToString(), "$skip", skip.ToString() };
            if (!string.IsNullOrWhiteSpace(filter))
            {
                query.AddRange(new[] { "$filter", filter });
            }

            return CallService<NdLookupList>(Url(Query(path, query.ToArray())), null);
        }

        public OperationResult<NdLookupList> GetLookup(string repositoryId, int attributeId, string parentValue, string filter,
            NdLookupOrderByType orderBy, NdLookupColumnName[] selectColumns, int skip, int top, CancellationToken? cancellationToken = null)
        {
            var path = string.IsNullOrWhiteSpace(parentValue)
                ? Path("attributes", repositoryId, attributeId.ToString())
                : Path("attributes", repositoryId, attributeId.ToString(), UrlEncodingHelper.GetUrlEncodedAttributeValue(parentValue));
            var query = new List<string>();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                query.AddRange(new[] { "$filter", filter });
            }

            // Default sends no $orderby; other values are sent as the lower-cased enum name.
            if (orderBy != NdLookupOrderByType.Default)
            {
                query.AddRange(new[] { "$orderby", orderBy.ToString().ToLowerInvariant() });
            }

            if (selectColumns != null && selectColumns.Any())
            {
                // Columns go as lower-cased enum names joined by commas, which Query escapes as
                // %2C.
                query.AddRange(new[] { "$select", string.Join(",", selectColumns.Select(column => column.ToString().ToLowerInvariant())) });
            }

            // Paging always goes last, skip before top.
            query.AddRange(new[] { "$skip", skip.ToString(), "$top", top.ToString() });
            return CallService<NdLookupList>(Url(Query(path, query.ToArray())), cancellationToken);
        }

        public OperationResult<NdParentChildLookupList> GetParentChildLookup(string repositoryId, int childAttributeId, int top, string skipToken,
            NdParentChildLookupColumnName[] selectColumns, CancellationToken? cancellationToken = null)
        {
            // Paged by a server skip token instead of skip. The select columns are joined as their
            // enum names, which are already lower case.
            var query = new List<string> { "$top", top.ToString() };
            if (!string.IsNullOrEmpty(skipToken))
            {
                query.AddRange(new[] { "$skiptoken", skipToken });
            }

            if (selectColumns != null && selectColumns.Any())
            {
                query.AddRange(new[] { "$select", string.Join(",", selectColumns) });
            }

            // The child attribute id follows a literal all segment in the path.
            return CallService<NdParentChildLookupList>(Url(Query(Path("attributes", repositoryId, "all", childAttributeId.ToString()), query.ToArray())), cancellationToken);
        }

        #endregion

        #region Containers

        public OperationResult<NdList> GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter)
        {
            // List contents go through ListQuery, where foldersOnly sends the fixed folder filter
            // and ignores documentTypeFilter.
            return CallService<NdList>(Url(ListQuery(Path("Folder", parentFolderId), documentTypeFilter, foldersOnly)), null);
        }

        public OperationResult<NdList> GetWorkspaceContent(string workspaceId, bool foldersOnly, string documentTypeFilter)
        {
            return CallService<NdList>(Url(ListQuery(Path("Workspace", workspaceId), documentTypeFilter, foldersOnly)), null);
        }

        public OperationResult<NdList> GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, string skipToken)
        {
            // foldersOnly is always false here; skipToken asks for a later page.
            return CallService<NdList>(Url(ListQuery(Path("Workspace", workspaceId, "documents"), documentTypeFilter, false, skipToken)), null);
        }

        public OperationResult<NdList> GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter, string skipToken)
        {
            return CallService<NdList>(Url(ListQuery(Path("Filter", filterId), documentTypeFilter, foldersOnly, skipToken)), null);
        }

        public OperationResult<NdList> GetSavedSearchContent(string searchId, bool foldersOnly, string documentTypeFilter, string skipToken)
        {
            return CallService<NdList>(Url(ListQuery(Path("SavedSearch", searchId), documentTypeFilter, foldersOnly, skipToken)), null);
        }

        public OperationResult<NdDocumentInformation> GetFolderInfo(string id)
        {
            return CallService<NdDocumentInformation>(Url("Folder", id, "info"), null);
        }

        public OperationResult<NdDocumentInformation> GetFilterInfo(string id)
        {
            return CallService<NdDocumentInformation>(Url("Filter", id, "info"), null);
        }

        public OperationResult<NdDocumentInformation> GetSavedSearchInfo(string id)
        {
            return CallService<NdDocumentInformation>(Url("SavedSearch", id, "info"), null);
        }

        public OperationResult<NdDocumentInformation> GetWorkspaceInfo(string id)
        {
            return CallService<NdDocumentInformation>(Url("Workspace", id, "info"), null);
        }

        public OperationResult<NdDocumentInformation> CreateFolder(string folderName, string directoryId, string cabinetId)
        {
            // Sends the form fields name, parent and cabinet, and reads the answer as the new
            // folder's information.
            return PostToService<NdDocumentInformation>(Url("Folder"), new Dictionary<string, string>
            {
                { "name", folderName },
                { "parent", directoryId },
                { "cabinet", cabinetId }
            }, null);
        }

        public OperationResult DeleteFolder(string id, bool recursive)
        {
            // A DELETE with deleteContents=true or false, taken from recursive.
            return Send<object>(HttpMethod.Delete, Url(Query(Path("Folder", id), "deleteContents", recursive ? "true" : "false")), null, null);
        }

        #endregion

        #region Documents

        public OperationResult<NdDocumentInformation> GetDocumentInfo(string id)
        {
            return CallService<NdDocumentInformation>(Url("Document", id, "info"), null);
        }

        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, CancellationToken? token = null)
        {
            // The version number is a path segment between the document id and info.
            return CallService<NdVersionInformation>(Url("Document", documentId, versionNumber.ToString(), "info"), token);
        }

        public OperationResult<NdVersionList> GetVersionsList(string id)
        {
            return CallService<NdVersionList>(Url("Document", id, "versions"), null);
        }

        public OperationResult<string[]> GetLinksList(string id, CancellationToken? token = null)
        {
            return CallService<string[]>(Url("Document", id, "links"), token);
        }

        public OperationResult<NdAttachment[]> GetAttachments(string documentId, CancellationToken? token = null)
        {
            return CallService<NdAttachment[]>(Url("Document", documentId, "attachments"), token);
        }

        public OperationResult SetDocumentInfo(string id, string profile)
        {
            // profile must already be JSON text, and null is sent as an empty body; SetDocumentAcl
            // below does the same with the ACL.
            return Send<object>(HttpMethod.Put, Url("Document", id, "info"), new StringContent(profile ?? string.Empty, Encoding.UTF8, "application/json"), null);
        }

        public OperationResult SetDocumentAcl(string id, string acl)
        {
            return Send<object>(HttpMethod.Put, Url("Document", id, "acl"), new StringContent(acl ?? string.Empty, Encoding.UTF8, "application/json"), null);
        }

        public OperationResult<byte[]> ReadDocument(string id, bool checkout, bool addToRecent)
        {
            // The whole content is buffered into a byte array inside Send's using block, before
            // the response is disposed.
            return Send(HttpMethod.Get, Url(DocumentContentQuery(Path("Document", id), checkout, addToRecent)), null, null,
                response => response.Content.ReadAsByteArrayAsync().ConfigureAwait(false).GetAwaiter().GetResult());
        }

        public OperationResult ReadDocument(string id, Stream documentStream, bool checkout, bool addToRecent)
        {
            // Streams into documentStream through ReadContent; the stream is not closed here and
            // stays the caller's to close.
            return ReadContent(Url(DocumentContentQuery(Path("Document", id), checkout, addToRecent)), documentStream, null);
        }

        public OperationResult ReadDocument(string id, int version, Stream documentStream, bool checkout, bool addToRecent)
        {
            // The version is inserted as a path segment before the query, as in
            // Document/{id}/{version}?checkout=false&addToRecent=false.
            return ReadContent(Url(DocumentContentQuery(Path("Document", id, version.ToString()), checkout, addToRecent)), documentStream, null);
        }

        public OperationResult ReadAttachment(string documentId, string attachmentId, Stream attachmentStream)
        {
            // Attachments are read without checkout or addToRecent flags.
            return ReadContent(Url("Document", documentId, "attachments", attachmentId), attachmentStream, null);
        }

        public OperationResult<NdDocumentInformation> CreateDocument(string directoryId, bool isCabinetDestination, string fileName, byte[] data,
            string profileDataJsonString, string aclDataJsonString, bool addToRecent, bool checkOut)
        {
            // The file name is split into name and extension, so Report.final.docx gives name
            // Report.final and extension docx. directoryId goes under cabinet or destination by
            // isCabinetDestination, and null parts become empty strings.
            var content = new MultipartFormDataContent
            {
                { new StringContent(System.IO.Path.GetFileNameWithoutExtension(fileName) ?? string.Empty), "name" },
                { new StringContent((System.IO.Path.GetExtension(fileName) ?? string.Empty).TrimStart('.')), "extension" },
                { new StringContent(directoryId ?? string.Empty), isCabinetDestination ? "cabinet" : "destination" },
                { new StringContent(addToRecent ? "true" : "false"), "addToRecent" },
                { new StringContent(checkOut ? "true" : "false"), "checkOut" }
            };
            // Profile and ACL JSON parts are added only when they are not blank.
            if (!string.IsNullOrWhiteSpace(profileDataJsonString))
            {
                content.Add(new StringContent(profileDataJsonString), "profile");
            }

            if (!string.IsNullOrWhiteSpace(aclDataJsonString))
            {
                content.Add(new StringContent(aclDataJsonString), "acl");
            }

            // The file part is added last and carries the full file name; null data uploads an
            // empty file.
            content.Add(new ByteArrayContent(data ?? new byte[0]), "file", fileName);
            return Send<NdDocumentInformation>(HttpMethod.Post, Url("Document"), content, null);
        }

        public OperationResult<NdDocumentStat> UpdateDocumentVersion(string id, int version, byte[] data, bool addToRecent)
        {
            // A PUT of the raw bytes into an existing version. The request properties tag it with
            // the document id and version, so OnHttpSendProgress can report its progress.
            return Send<NdDocumentStat>(HttpMethod.Put, Url(Query(Path("Document", id, version.ToString()), "addToRecent", addToRecent ? "true" : "false")),
                new ByteArrayContent(data ?? new byte[0]), null,
                properties: new Dictionary<string, object> { { EnvelopeIdProperty, id }, { VersionNumberProperty, version } });
        }

        public OperationResult<NdDocumentStat> CreateDocumentVersion(string id, string extension, string description, bool isOfficial,
            bool addToRecent, bool checkOut, byte[] data)
        {
            // Makes two requests. CreateVersion makes the version without copying content; then,
            // when data is given and the answer has NewVersion, UpdateDocumentVersion uploads data
            // to that number with the same addToRecent. Without data or without NewVersion, the
            // creation stat is the successful result.
            return CreateVersion(id, extension, description, isOfficial, addToRecent, checkOut, null, false)
                .ContinueWith(stat => data == null || !stat.NewVersion.HasValue
                    ? OperationResult.Successful(stat)
                    : UpdateDocumentVersion(id, stat.NewVersion.Value, data, addToRecent));
        }

        public OperationResult<NdDocumentStat> CreateDocumentVersionFromVersion(string id, string extension, string description, bool isOfficial,
            bool addToRecent, int sourceVersion, bool checkOut)
        {
            // Copies the content of sourceVersion into the new version in a single request.
            return CreateVersion(id, extension, description, isOfficial, addToRecent, checkOut, sourceVersion, true);
        }

        public OperationResult<NdDocumentStat> CreateDocumentVersionFromOfficialVersion(string id, string extension, string description,
            bool isOfficial, bool addToRecent, bool checkOut)
        {
            // Copies content without naming a source version.
            return CreateVersion(id, extension, description, isOfficial, addToRecent, checkOut, null, true);
        }

        private OperationResult<NdDocumentStat> CreateVersion(string id, string extension, string description, bool isOfficial,
            bool addToRecent, bool checkOut, int? sourceVersion, bool copyContent)
        {
            // All flags are sent as lower-case true or false, and a null extension or description
            // is sent as an empty string.
            var parameters = new Dictionary<string, string>
            {
                { "extension", extension ?? string.Empty },
                { "description", description ?? string.Empty },
                { "official", isOfficial ? "true" : "false" },
                { "addToRecent", addToRecent ? "true" : "false" },
                { "checkOut", checkOut ? "true" : "false" },
                { "copyContent", copyContent ? "true" : "false" }
            };
            // Only CreateDocumentVersionFromVersion passes a sourceVersion; the other two pass
            // null, so the field is left out.
            if (sourceVersion.HasValue)
            {
                parameters.Add("sourceVersion", sourceVersion.Value.ToString());
            }

            // Posted to Document/{id}/new; the stat in the answer carries the NewVersion that
            // CreateDocumentVersion uploads into.
            return PostToService<NdDocumentStat>(Url("Document", id, "new"), parameters, null);
        }

        public OperationResult Checkin(string id)
        {
            // Check-in and checkout both post an action field to the document's own address.
            return PostToService<object>(Url("Document", id), new Dictionary<string, string> { { "action", "checkin" } }, null);
        }

        public OperationResult<NdDocumentStat> Checkout(string id, bool addToRecent, int version, string comment)
        {
            var parameters = new Dictionary<string, string> { { "action", "checkout" }, { "addToRecent", addToRecent ? "true" : "false" } };
            // A version of 0 or less is left out, and so is a null or empty comment.
            if (version > 0)
            {
                parameters.Add("version", version.ToString());
            }

            if (!string.IsNullOrEmpty(comment))
            {
                parameters.Add("comment", comment);
            }

            return PostToService<NdDocumentStat>(Url("Document", id), parameters, null);
        }

        public OperationResult DeleteDocument(string id)
        {
            // A DELETE on the document address with no body.
            return Send<object>(HttpMethod.Delete, Url("Document", id), null, null);
        }

        #endregion

        #region Search and service

        public OperationResult<NdDocSyncItemsList> SyncSearch(string cabinetId, long serverMod, bool selectStandardAttributes, bool selectDeleted,
            string[] selectAttributes, CancellationToken? token = null)
        {
            // The $select list is built in a fixed order: standardAttributes, deleted, then the
            // caller's attributes. Both flags true with selectAttributes [a, b] give
            // $select=standardAttributes,deleted,a,b, with the commas escaped as %2C.
            var select = new List<string>();
            if (selectStandardAttributes)
            {
                select.Add(StandardAttributes);
            }

            if (selectDeleted)
            {
                select.Add("deleted");
            }

            select.AddRange(selectAttributes ?? new string[0]);
            // servermod is always sent; when nothing is selected, $select is left out.
            var query = new List<string> { "servermod", serverMod.ToString() };
            if (select.Any())
            {
                query.AddRange(new[] { "$select", string.Join(",", select) });
            }

            return CallService<NdDocSyncItemsList>(Url(Query(Path("Search", cabinetId), query.ToArray())), token);
        }

        public OperationResult<NdDocSyncItemsList> SyncSearchPurged(string cabinetId, long serverMod, CancellationToken? token = null)
        {
            // The same Search address, with purged=true instead of a select list.
            return CallService<NdDocSyncItemsList>(Url(Query(Path("Search", cabinetId), "servermod", serverMod.ToString(), "purged", "true")), token);
        }

        public OperationResult<NdDocSyncItemsList> SyncRawSearch(string cabinetId, long serverMod, int top, CancellationToken? token = null)
        {
            // Sends raw=true with $top as the page size, and no select list.
            return CallService<NdDocSyncItemsList>(Url(Query(Path("Search", cabinetId), "servermod", serverMod.ToString(), "$top", top.ToString(), "raw", "true")), token);
        }

        /// <summary>Sends telemetry events to Splunk through the API.</summary>
        public OperationResult LogToSplunk(params SplunkEvent[] splunkEvents)
        {
            // Each event is serialized to a JSON string first, and the sequence of strings is
            // serialized again, so the body is a JSON array of strings, each holding one event's
            // JSON.
            var events = JsonConvert.SerializeObject(splunkEvents.Select(splunkEvent => JsonConvert.SerializeObject(splunkEvent)));
            // Built from V2BaseUri, not through Url, so the post goes to the v2 API beside
            // BaseUri.
            return Send<object>(HttpMethod.Post, new Uri(V2BaseUri, "service/splunk").AbsoluteUri, new StringContent(events, Encoding.UTF8, "application/json"), null);
        }

        #endregion

        #region Sending

        /// <summary>
        /// A GET without a body; the answer is read by ReadContentAs.
        /// </summary>
        protected OperationResult<T> CallService<T>(string method, CancellationToken? token)
        {
            return Send<T>(HttpMethod.Get, method, null, token);
        }

        protected OperationResult<T> PostToService<T>(string method, Dictionary<string, string> postParameters, CancellationToken? token)
        {
            // FormUrlEncodedContent sends the dictionary as application/x-www-form-urlencoded.
            return Send<T>(HttpMethod.Post, method, new FormUrlEncodedContent(postParameters), token);
        }

        private OperationResult ReadContent(string url, Stream destination, CancellationToken? token)
        {
            // The copy runs inside Send while the response is still open. Because Send waits only
            // for headers, the body streams into destination instead of being buffered first; the
            // result is null.
            return Send<object>(HttpMethod.Get, url, null, token, response =>
            {
                response.Content.CopyToAsync(destination).ConfigureAwait(false).GetAwaiter().GetResult();
                return null;
            });
        }

        /// <summary>
        /// read, when given, reads a successful answer; otherwise ReadContentAs&lt;T&gt; does.
        /// authorization replaces the bearer header, and properties are copied onto the request for
        /// the handlers to see.
        /// </summary>
        private OperationResult<T> Send<T>(HttpMethod method, string url, HttpContent content, CancellationToken? token,
            Func<HttpResponseMessage, T> read = null, AuthenticationHeaderValue authorization = null, IDictionary<string, object> properties = null)
        {
            // Disposing the request also disposes its content, so each content object serves one
            // send only.
            using (var request = new HttpRequestMessage(method, url) { Content = content })
            {
                // An explicit header wins. Otherwise the stored token is sent as Bearer, or no
                // header at all when the token is null or empty.
                request.Headers.Authorization = authorization
                    ?? (string.IsNullOrEmpty(accessToken) ? null : new AuthenticationHeaderValue(BearerScheme, accessToken));
                foreach (var property in properties ?? new Dictionary<string, object>())
                {
                    request.Properties[property.Key] = property.Value;
                }

                Trace($"{method} {url}");
                try
                {
                    // Blocks the calling thread on the async send. ResponseHeadersRead returns
                    // once headers arrive, so the body must be read before the response is
                    // disposed at the end of this block.
                    using (var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token ?? CancellationToken.None)
                        .ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        Trace($"{(int)response.StatusCode} {url}");
                        if (!response.IsSuccessStatusCode)
                        {
                            // A non-2xx answer becomes a failed result through ToFailedResult
                            // rather than an exception.
                            return response.ToFailedResult<T>();
                        }

                        // A success with no body, such as a 204, gives a default Result, since
                        // ReadContentAs returns default for blank content.
                        return new OperationResult<T>
                        {
                            Status = OperationStatus.Successful,
                            HttpStatusCode = (int)response.StatusCode,
                            Result = read != null ? read(response) : response.ReadContentAs<T>()
                        };
                    }
                }
                catch (OperationCanceledException) when (token?.IsCancellationRequested == true)
                {
                    // Only a cancellation of the caller's token counts as Cancelled. A
                    // TaskCanceledException without it, such as an HttpClient timeout, falls to
                    // the next catch as ConnectionIssue.
                    return new OperationResult<T> { Status = OperationStatus.Cancelled, StatusMessage = "The request was canceled." };
                }
                catch (Exception exception) when (exception is HttpRequestException || exception is WebException || exception is TaskCanceledException)
                {
                    // Network failures become ConnectionIssue with the innermost exception's
                    // message; exceptions of other types are not caught and reach the caller.
                    Trace($"{url} failed: {exception.GetBaseException().Message}");
                    return new OperationResult<T> { Status = OperationStatus.ConnectionIssue, StatusMessage = exception.GetBaseException().Message };
                }
            }
        }

        private void OnHttpSendProgress(object sender, HttpProgressEventArgs e)
        {
            // ProgressMessageHandler passes the request as sender.
            var request = sender as HttpRequestMessage;
            // Only requests tagged with both properties raise UploadProgressChanged; in this class
            // those come from UpdateDocumentVersion.
            if (request != null
                && request.Properties.TryGetValue(EnvelopeIdProperty, out var envelopeId)
                && request.Properties.TryGetValue(VersionNumberProperty, out var versionNumber))
            {
                // The casts match the string id and int version that UpdateDocumentVersion stores.
                UploadProgressChanged?.Invoke(this, new UploadProgressChangedEventArgs((string)envelopeId, (int)versionNumber, e.ProgressPercentage));
            }
        }

        private void Trace(string message)
        {
            if (isTracingEnabled)
            {
                // Messages hold URLs, so they pass through SensitiveDataMasker before being
                // written.
                traceSource.TraceInformation(SensitiveDataMasker.Mask(message));
            }
        }

        #endregion

        #region Addresses

        private string Url(params string[] segments)
        {
            // Starts from BaseUri and adds each segment with UrlHelper.AddUrlSegment; callers pass
            // either plain segments or one string that already holds a path and query built by
            // Query.
            return segments.Aggregate(BaseUri.AbsoluteUri, (url, segment) => UrlHelper.AddUrlSegment(url, segment, false));
        }

        private static string Path(params string[] segments)
        {
            // Joins the parts with no escaping; ids and other parts go in as given.
            return string.Join("/", segments);
        }

        private static string Query(string path, params string[] nameValuePairs)
        {
            var query = new List<string>();
            // Reads names and values in pairs, and drops an odd last name without a value. Only
            // values are escaped, with Uri.EscapeDataString, so a space becomes %20 while a name
            // such as $top stays as written.
            for (var i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                query.Add(nameValuePairs[i] + "=" + Uri.EscapeDataString(nameValuePairs[i + 1]));
            }

            // With no pairs the path is returned without a question mark. For example,
            // Query("Folder/12", "deleteContents", "true") gives Folder/12?deleteContents=true.
            return query.Any() ? path + "?" + string.Join("&", query) : path;
        }

        private static string ListQuery(string path, string documentTypeFilter, bool foldersOnly, string skipToken = null)
        {
            // $select=standardAttributes is always present.
            var query = new List<string> { "$select", StandardAttributes };
            // foldersOnly wins over documentTypeFilter. Otherwise the filter is split on commas
            // and semicolons, and each part is trimmed and stripped of a leading dot: ".docx; pdf"
            // gives extension eq docx or extension eq pdf. A null or empty filter gives an empty
            // string and no $filter option.
            var filter = foldersOnly
                ? FolderExtensionsFilter
                : string.Join(" or ", (documentTypeFilter ?? string.Empty)
                    .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(extension => "extension eq " + extension.Trim().TrimStart('.')));
            if (!string.IsNullOrEmpty(filter))
            {
                query.AddRange(new[] { "$filter", filter });
            }

            if (!string.IsNullOrEmpty(skipToken))
            {
                // A skip token, when given, asks for a later page.
                query.AddRange(new[] { "$skiptoken", skipToken });
            }

            return Query(path, query.ToArray());
        }

        private static string DocumentContentQuery(string path, bool checkout, bool addToRecent)
        {
            // Both flags are always sent, as lower-case true or false.
            return Query(path, "checkout", checkout ? "true" : "false", "addToRecent", addToRecent ? "true" : "false");
        }

        #endregion
    }
}
