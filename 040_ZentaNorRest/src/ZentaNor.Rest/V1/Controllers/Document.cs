/*
 * Sends the V1 document calls of the REST API: profiles, access lists, content, versions, history
 * entries, links, previews and secured links. Public methods check their required arguments with
 * Guard, either directly or through a shared helper. Each one starts a builder through the private
 * Request helper, which sets the HTTP method and appends the URI parts in order. It then adds
 * query and body parameters, picks a JSON or multipart formatter where a body needs one, builds a
 * typed request and executes it. Document creation, version creation and history logging share
 * NewDocumentRequest, NewVersionRequest and LogActivity. The class holds no state besides its four
 * injected services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.ContentServerHandler;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V1.Parameters;

namespace ZentaNor.Rest.V1.Controllers
{
    /// <summary>
    /// Documents services of the V1 API: information, profile, access, content, versions, history and links.
    /// </summary>
    public class Document : IDocument, IControllerMetadata
    {
        /// <summary>
        /// URI parts appended after the document id and, for version calls, after the version
        /// number; GetVersionInfo("X", 3) appends X, then 3, then "info".
        /// </summary>
        private const string InfoUriPart = "info";
        private const string AclUriPart = "acl";
        private const string LocationsUriPart = "locations";
        private const string VersionsUriPart = "versions";
        private const string NewVersionUriPart = "new";
        private const string LinksUriPart = "links";
        private const string AttachmentsUriPart = "attachments";
        private const string PreviewUriPart = "preview";
        private const string CreModUriPart = "creMod";
        private const string GrantAccessRequestInfoUriPart = "grant_access_request_info";
        /// <summary>
        /// Field name of the file content in every multipart body built here, whether the content
        /// comes from a caller's stream, a byte array or a file on disk.
        /// </summary>
        private const string FileParameterName = "file";

        /// <summary>
        /// Injected services, set only in the constructor. The factory hands out a new builder on
        /// every Request call, the provider supplies HTTP clients, and the formatters factory gives
        /// the JSON and multipart body writers.
        /// </summary>
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;
        /// <summary>
        /// May be null; CreateAndUploadDocumentVersion checks for null before asking it for
        /// progress handlers, and no other method uses it.
        /// </summary>
        private readonly IProgressTracker progressTracker;

        public Document(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory,
            IProgressTracker progressTracker)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
            this.progressTracker = progressTracker;
        }

        /// <summary>
        /// Together with BaseUrlPart, this is the IControllerMetadata that Request passes to each
        /// builder through SetInitialData(this).
        /// </summary>
        public ApiVersion ApiVersion => ApiVersion.V1;

        /// <summary>
        /// nameof yields the class name "Document", so renaming the class changes this value and
        /// with it every request the controller builds.
        /// </summary>
        public string BaseUrlPart => nameof(Document);

        /// <summary>
        /// GET on id/info; getHold and getVersions are always sent, even when false, and the
        /// long-name choice travels as its own parameter type.
        /// </summary>
        public OperationResult<NdDocumentInformation> GetDocumentInfo(string id, bool getHold = false, CancellationToken token = default,
            bool getVersions = false, bool useLongName = false)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Get, id, InfoUriPart)
                .AddQueryParameter(new RequestParameter<bool>("getHold", getHold))
                .AddQueryParameter(new RequestParameter<bool>("getVersions", getVersions))
                .AddQueryParameter(new UseLongNameParameter(useLongName))
                .Build<NdDocumentInformation>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// GET on id/locations, with no extra parameters.
        /// </summary>
        public OperationResult<NdDocumentLocations> GetDocumentLocations(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Get, id, LocationsUriPart)
                .Build<NdDocumentLocations>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// GET on documentId/versionNumber/info; the version goes into the URI as int.ToString, so
        /// version 3 becomes the part "3".
        /// </summary>
        public OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, CancellationToken token = default,
            bool useLongName = false)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);

            return Request(HttpMethod.Get, documentId, versionNumber.ToString(), InfoUriPart)
                .AddQueryParameter(new UseLongNameParameter(useLongName))
                .Build<NdVersionInformation>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// PUT on id/info with the profile as a custom-attributes body, written by the
        /// single-object JSON formatter; allowClosed is added only when it has a value. The result
        /// is built as object because only success or failure is returned.
        /// </summary>
        public OperationResult SetDocumentInfo(string id, IEnumerable<NdDocumentAttribute> profile, bool? allowClosed = null,
            CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            var builder = Request(HttpMethod.Put, id, InfoUriPart)
                .AddBodyParameter(new CustomAttributesParameter(profile))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>());
            AddAllowClosed(builder, allowClosed);

            return builder.Build<object>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// GET on id/acl, read as an array of permissions.
        /// </summary>
        public OperationResult<NdDocumentPermission[]> GetDocumentPermission(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Get, id, AclUriPart)
                .Build<NdDocumentPermission[]>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// PUT on id/acl with the permissions in the body; ignoreIUG is always sent as a query flag
        /// and is false unless the caller sets it.
        /// </summary>
        public OperationResult SetDocumentAcl(string id, IEnumerable<NdDocumentPermission> acl, bool ignoreIUG = false)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Put, id, AclUriPart)
                .AddQueryParameter(new RequestParameter<bool>("ignoreIUG", ignoreIUG))
                .AddBodyParameter(new AccessControlListParameter().SetPermissions(acl))
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Writes the content into the caller's stream through ExecuteToStream instead of
        /// deserializing it; the stream must not be null. checkout and addToRecent are always sent.
        /// A default ContentServerParameters instance is attached under ContentServerHelper's
        /// property key, while the version uploads set ContentServerSupported explicitly.
        /// </summary>
        public OperationResult ReadDocument(string id, Stream documentStream, bool checkout, bool addToRecent, int? version = null,
            CancellationToken cancellationToken = default)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNull(() => documentStream, documentStream);

            // With a version the URI parts are id and the number, so version 2 gives id then "2";
            // without one, only id is used.
            var builder = version.HasValue ? Request(HttpMethod.Get, id, version.Value.ToString()) : Request(HttpMethod.Get, id);
            return builder
                .AddQueryParameter(new RequestParameter<bool>("checkout", checkout))
                .AddQueryParameter(new RequestParameter<bool>("addToRecent", addToRecent))
                .AddRequestProperty(ContentServerHelper.ContentServerParametersProperty, new ContentServerParameters())
                .Build<object>()
                .ExecuteToStream(clientProvider.GetDefaultClient(), documentStream, cancellationToken);
        }

        /// <summary>
        /// Creates a document with no content: the NewDocumentRequest body plus ignoreIUG, and an
        /// indexing priority that defaults to 100. freezeAcl is sent only when given, and
        /// allowClosed goes through AddAllowClosed. No content formatter is chosen here, unlike the
        /// uploads.
        /// </summary>
        public OperationResult<NdDocumentInformation> CreateDocument(string directoryId, bool isCabinetDestination, string fileName,
            IEnumerable<NdDocumentAttribute> attributes, IEnumerable<NdDocumentPermission> permissions, bool addToRecent, bool checkOut,
            bool ignoreIUG = false, CancellationToken token = default, bool? freezeAcl = null, bool? allowClosed = null, int indexingPriority = 100)
        {
            Guard.NotNullOrEmpty(() => directoryId, directoryId);
            Guard.NotNullOrEmpty(() => fileName, fileName);

            var builder = NewDocumentRequest(directoryId, isCabinetDestination, fileName, attributes, permissions, addToRecent, checkOut)
                .AddBodyParameter(new RequestParameter<bool>("ignoreIUG", ignoreIUG))
                .AddQueryParameter(new IndexingPriorityParameter(indexingPriority));
            if (freezeAcl.HasValue)
            {
                builder.AddBodyParameter(new RequestParameter<bool>("freezeAcl", freezeAcl.Value));
            }

            AddAllowClosed(builder, allowClosed);
            return builder.Build<NdDocumentInformation>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Sends the caller's stream as the "file" part of a multipart body on top of the
        /// NewDocumentRequest fields; the stream must not be null. This call takes no cancellation
        /// token and uses the default client.
        /// </summary>
        public OperationResult<NdDocumentInformation> UploadDocument(string directoryId, bool isCabinetDestination, string fileName, Stream data,
            IEnumerable<NdDocumentAttribute> attributes, IEnumerable<NdDocumentPermission> permissions, bool addToRecent, bool checkOut)
        {
            Guard.NotNullOrEmpty(() => directoryId, directoryId);
            Guard.NotNull(() => data, data);

            return NewDocumentRequest(directoryId, isCabinetDestination, fileName, attributes, permissions, addToRecent, checkOut)
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, data))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>())
                .Build<NdDocumentInformation>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Replica upload: File.OpenRead opens sourceFileName while the request is built, so a
        /// missing file throws before anything is sent. The destination is never a cabinet and no
        /// profile, permissions or checkout are set. The replica id goes in the query; created,
        /// modified and the file go in the body.
        /// </summary>
        public OperationResult<NdDocumentInformation> UploadDocument(string directoryId, string replicaId, string sourceFileName, string fileName,
            bool addToRecent, DateTime createdDateUtc, DateTime modifiedDateUtc)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);
            Guard.NotNullOrEmpty(() => sourceFileName, sourceFileName);

            return NewDocumentRequest(directoryId, false, fileName, null, null, addToRecent, false)
                .AddQueryParameter(new ReplicaParameter(replicaId))
                .AddBodyParameter(new RequestParameter<DateTime>("created", createdDateUtc))
                .AddBodyParameter(new RequestParameter<DateTime>("modified", modifiedDateUtc))
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>())
                .Build<NdDocumentInformation>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Same replica creation as the upload above without a file part; the body holds only the
        /// NewDocumentRequest fields plus the created and modified dates.
        /// </summary>
        public OperationResult<NdDocumentInformation> CreateDocument(string directoryId, string replicaId, string fileName, bool addToRecent,
            DateTime createdDateUtc, DateTime modifiedDateUtc)
        {
            Guard.NotNullOrEmpty(() => replicaId, replicaId);

            return NewDocumentRequest(directoryId, false, fileName, null, null, addToRecent, false)
                .AddQueryParameter(new ReplicaParameter(replicaId))
                .AddBodyParameter(new RequestParameter<DateTime>("created", createdDateUtc))
                .AddBodyParameter(new RequestParameter<DateTime>("modified", modifiedDateUtc))
                .Build<NdDocumentInformation>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// POST on id/new with extension, official and the file in a multipart body;
        /// NewVersionRequest instead sends the same kind of values as query parameters.
        /// </summary>
        public OperationResult<NdDocumentStat> UploadDocumentVersion(string id, string sourceFileName, string extension, bool isOfficial)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNullOrEmpty(() => sourceFileName, sourceFileName);

            return Request(HttpMethod.Post, id, NewVersionUriPart)
                .AddBodyParameter(new RequestParameter<string>("extension", extension))
                .AddBodyParameter(new RequestParameter<bool>("official", isOfficial))
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>())
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Creates a message document from a byte array wrapped in a MemoryStream as the file part.
        /// messageInfo and the modified value are sent as the given strings, so the caller must
        /// supply the date already formatted as JSON. freezeAcl and allowClosed are added only when
        /// set.
        /// </summary>
        public OperationResult<NdDocumentInformation> CreateMessage(string directoryId, bool isCabinetDestination, string fileName, byte[] data,
            IEnumerable<NdDocumentAttribute> attributes, IEnumerable<NdDocumentPermission> permissions, string messageInfo, string modifiedJsonDate,
            bool addToRecent, bool checkOut, CancellationToken token = default, bool ignoreIUG = false, bool? freezeAcl = null,
            bool? allowClosed = null, int indexingPriority = 100)
        {
            Guard.NotNullOrEmpty(() => directoryId, directoryId);
            Guard.NotNull(() => data, data);

            var builder = NewDocumentRequest(directoryId, isCabinetDestination, fileName, attributes, permissions, addToRecent, checkOut)
                .AddBodyParameter(new RequestParameter<string>("messageInfo", messageInfo))
                .AddBodyParameter(new RequestParameter<string>("modified", modifiedJsonDate))
                .AddBodyParameter(new RequestParameter<bool>("ignoreIUG", ignoreIUG))
                .AddQueryParameter(new IndexingPriorityParameter(indexingPriority))
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, new MemoryStream(data)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>());
            if (freezeAcl.HasValue)
            {
                builder.AddBodyParameter(new RequestParameter<bool>("freezeAcl", freezeAcl.Value));
            }

            AddAllowClosed(builder, allowClosed);
            return builder.Build<NdDocumentInformation>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// PUT on the document id: the replica id and the given check-out state go in the query;
        /// the modified date and the file opened from sourceFileName go in the multipart body.
        /// </summary>
        public OperationResult<NdDocumentStat> UpdateDocument(string id, string replicaId, string sourceFileName, CheckOutState checkOutRequired,
            DateTime documentModifiedDate)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNullOrEmpty(() => replicaId, replicaId);

            return Request(HttpMethod.Put, id)
                .AddQueryParameter(new ReplicaParameter(replicaId))
                .AddQueryParameter(new CheckOutRequiredParameter(checkOutRequired))
                .AddBodyParameter(new RequestParameter<DateTime>("modified", documentModifiedDate))
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>())
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Like the replica update above but on id/version and without a check-out parameter.
        /// </summary>
        public OperationResult<NdDocumentStat> UpdateDocumentVersion(string id, int version, string replicaId, string sourceFileName,
            DateTime versionModifiedDate)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNullOrEmpty(() => replicaId, replicaId);

            return Request(HttpMethod.Put, id, version.ToString())
                .AddQueryParameter(new ReplicaParameter(replicaId))
                .AddBodyParameter(new RequestParameter<DateTime>("modified", versionModifiedDate))
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>())
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// PUT on id/version with the file in a multipart body. All boolean flags and the indexing
        /// priority (default 110) are always sent, and checkOutRequired becomes
        /// CheckOutState.Enabled or Disabled. The content-server property carries
        /// contentServerSupported. contentTag and matchContentTag are sent only when non-empty, the
        /// modified date only when one of the two date arguments is set, and checksum headers only
        /// as a pair.
        /// </summary>
        public OperationResult<NdDocumentStat> UpdateDocumentVersion(string id, int version, string sourceFileName, DateTime? versionModifiedDate,
            bool addToRecent, bool persistLastModified, bool persistEmail = false, bool checkOutRequired = true, string contentTag = null,
            string matchContentTag = null, bool contentServerSupported = false, bool setOfficial = false, DateTime? modified = null,
            CancellationToken token = default, int indexingPriority = 110, string checksumAlgorithm = null, string checksum = null)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNullOrEmpty(() => sourceFileName, sourceFileName);

            var builder = Request(HttpMethod.Put, id, version.ToString())
                .AddQueryParameter(new RequestParameter<bool>("addToRecent", addToRecent))
                .AddQueryParameter(new RequestParameter<bool>("persistLastModified", persistLastModified))
                .AddQueryParameter(new RequestParameter<bool>("persistEmail", persistEmail))
                .AddQueryParameter(new CheckOutRequiredParameter(checkOutRequired ? CheckOutState.Enabled : CheckOutState.Disabled))
                .AddQueryParameter(new RequestParameter<bool>("setOfficial", setOfficial))
                .AddQueryParameter(new IndexingPriorityParameter(indexingPriority))
                .AddRequestProperty(ContentServerHelper.ContentServerParametersProperty,
                    new ContentServerParameters { ContentServerSupported = contentServerSupported })
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>());
            if (!string.IsNullOrEmpty(contentTag))
            {
                builder.AddQueryParameter(new RequestParameter<string>("contentTag", contentTag));
            }

            if (!string.IsNullOrEmpty(matchContentTag))
            {
                builder.AddQueryParameter(new RequestParameter<string>("matchContentTag", matchContentTag));
            }

            // modified takes precedence over versionModifiedDate: with modified null and
            // versionModifiedDate set, that date is sent; with both null, no modified parameter is
            // added.
            var modifiedDate = modified ?? versionModifiedDate;
            if (modifiedDate.HasValue)
            {
                builder.AddQueryParameter(new RequestParameter<DateTime>("modified", modifiedDate.Value));
            }

            // Adds the two checksum headers only when both the algorithm and the value are
            // non-empty.
            AddChecksum(builder, checksumAlgorithm, checksum);
            return builder.Build<NdDocumentStat>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Passes no source version, so NewVersionRequest leaves out the sourceVersion parameter;
        /// the check-out state is added after the shared parameters, and copyContent defaults to
        /// true.
        /// </summary>
        public OperationResult<NdDocumentStat> CreateDocumentVersionFromOfficialVersion(string id, string extension, string description,
            string versionName, bool isOfficial, bool isSubVersion, bool addToRecent, CheckOutState checkOutRequired, bool checkOut,
            bool copyContent = true, int indexingPriority = 110)
        {
            return NewVersionRequest(id, extension, description, versionName, isOfficial, isSubVersion, addToRecent, null, checkOut,
                    copyContent, indexingPriority)
                .AddQueryParameter(new CheckOutRequiredParameter(checkOutRequired))
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Same as the method above, except that sourceVersion is always sent.
        /// </summary>
        public OperationResult<NdDocumentStat> CreateDocumentVersionFromVersion(string id, string extension, string description,
            string versionName, bool isOfficial, bool isSubVersion, bool addToRecent, int sourceVersion, CheckOutState checkOutRequired,
            bool checkOut, bool copyContent = true, int indexingPriority = 110)
        {
            return NewVersionRequest(id, extension, description, versionName, isOfficial, isSubVersion, addToRecent, sourceVersion, checkOut,
                    copyContent, indexingPriority)
                .AddQueryParameter(new CheckOutRequiredParameter(checkOutRequired))
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// POST on the document id with the set-official-version action and the version number in
        /// the body.
        /// </summary>
        public OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Post, id)
                .AddBodyParameter(new ActionParameter(ActionParameter.SetOfficialVersion))
                .AddBodyParameter(new VersionParameter(version))
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// POST on the document id with only the check-in action in the body.
        /// </summary>
        public OperationResult Checkin(string id)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Post, id)
                .AddBodyParameter(new ActionParameter(ActionParameter.Checkin))
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// POST with the checkout action and addToRecent; a version is added only when given, and a
        /// comment only when it is non-empty.
        /// </summary>
        public OperationResult<NdDocumentStat> Checkout(string id, bool addToRecent, int? version = null, string comment = null)
        {
            Guard.NotNullOrEmpty(() => id, id);

            var builder = Request(HttpMethod.Post, id)
                .AddBodyParameter(new ActionParameter(ActionParameter.Checkout))
                .AddBodyParameter(new RequestParameter<bool>("addToRecent", addToRecent));
            if (version.HasValue)
            {
                builder.AddBodyParameter(new VersionParameter(version.Value));
            }

            if (!string.IsNullOrEmpty(comment))
            {
                builder.AddBodyParameter(new RequestParameter<string>("comment", comment));
            }

            return builder.Build<NdDocumentStat>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// DELETE on the document id with no parameters; PurgeDocument sends the same request with
        /// permanent=true.
        /// </summary>
        public OperationResult DeleteDocument(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Delete, id).Build<object>().Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult PurgeDocument(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Delete, id)
                .AddQueryParameter(new RequestParameter<bool>("permanent", true))
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Replica delete: the replica id and the force flag are always sent as query parameters.
        /// </summary>
        public OperationResult DeleteDocument(string id, string replicaId, bool isForceDelete, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNullOrEmpty(() => replicaId, replicaId);

            return Request(HttpMethod.Delete, id)
                .AddQueryParameter(new ReplicaParameter(replicaId))
                .AddQueryParameter(new RequestParameter<bool>("force", isForceDelete))
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// DELETE on id/version, removing a single version.
        /// </summary>
        public OperationResult DeleteDocumentVersion(string id, int documentVersion)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Delete, id, documentVersion.ToString()).Build<object>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// GET on id/versions, with the long-name flag as a query parameter.
        /// </summary>
        public OperationResult<NdVersionList> GetVersionsList(string id, CancellationToken token = default, bool useLongName = false)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Get, id, VersionsUriPart)
                .AddQueryParameter(new UseLongNameParameter(useLongName))
                .Build<NdVersionList>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// GET on id/links, with the answer read as an array of strings.
        /// </summary>
        public OperationResult<string[]> GetLinksList(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Get, id, LinksUriPart).Build<string[]>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// GET on documentId/versionNumber/acl, with the answer read as an array of strings.
        /// </summary>
        public OperationResult<string[]> GetVersionAcl(string documentId, int versionNumber, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);

            return Request(HttpMethod.Get, documentId, versionNumber.ToString(), AclUriPart)
                .Build<string[]>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// PUT on id/version/info. The description is always sent, even when null. verName is
        /// skipped only when null, so an empty name is still sent, whereas NewVersionRequest skips
        /// empty names.
        /// </summary>
        public OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);

            var builder = Request(HttpMethod.Put, documentId, versionNumber.ToString(), InfoUriPart)
                .AddBodyParameter(new RequestParameter<string>("description", description));
            if (versionName != null)
            {
                builder.AddBodyParameter(new RequestParameter<string>("verName", versionName));
            }

            return builder.Build<NdDocumentStat>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// GET on documentId/attachments/attachmentId, streamed into the caller's stream; no
        /// cancellation token or content-server property is used.
        /// </summary>
        public OperationResult ReadAttachment(string documentId, string attachmentId, Stream attachmentStream)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNullOrEmpty(() => attachmentId, attachmentId);

            return Request(HttpMethod.Get, documentId, AttachmentsUriPart, attachmentId)
                .Build<object>()
                .ExecuteToStream(clientProvider.GetDefaultClient(), attachmentStream);
        }

        /// <summary>
        /// Builds a new version whose content comes from sourceFileName. copyContent is always
        /// false here, and the file goes in a multipart body. The content-server property and an
        /// optional modified date are added on top of the NewVersionRequest query parameters.
        /// </summary>
        public OperationResult<NdDocumentStat> CreateAndUploadDocumentVersion(string id, string extension, string description, bool isOfficial,
            bool addToRecent, int sourceVersion, bool checkOut, string sourceFileName, bool sendProgress, bool contentServerSupported = false,
            bool isSubVersion = false, string versionName = null, DateTime? modified = null, int indexingPriority = 110)
        {
            Guard.NotNullOrEmpty(() => sourceFileName, sourceFileName);

            var builder = NewVersionRequest(id, extension, description, versionName, isOfficial, isSubVersion, addToRecent, sourceVersion,
                    checkOut, false, indexingPriority)
                .AddRequestProperty(ContentServerHelper.ContentServerParametersProperty,
                    new ContentServerParameters { ContentServerSupported = contentServerSupported })
                .AddBodyParameter(new RequestParameter<Stream>(FileParameterName, File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>());
            if (modified.HasValue)
            {
                builder.AddQueryParameter(new RequestParameter<DateTime>("modified", modified.Value));
            }

            // The request is built before the client is chosen, so the same request runs with
            // either client.
            var request = builder.Build<NdDocumentStat>();
            // The plain default client is used when progress is not wanted or when no tracker was
            // injected.
            if (!sendProgress || progressTracker == null)
            {
                return request.Execute(clientProvider.GetDefaultClient());
            }

            // Progress handlers are keyed by document id and source version, and the client is
            // built around them.
            var handlers = progressTracker.GetHandlers(id, sourceVersion);
            return request.Execute(clientProvider.GetClient(handlers));
        }

        /// <summary>
        /// POST with the copy action. The target goes in as "cabinet" or as a destination, the same
        /// way as in NewDocumentRequest. A name is sent only when non-empty, a version only when
        /// given, and the indexing priority defaults to 100.
        /// </summary>
        public OperationResult<NdDocumentStat> CreateDocumentCopy(string filingContainer, bool isCabinetDestination, bool addToRecent,
            string documentId, string documentName, int? documentVersion = null, int indexingPriority = 100)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNullOrEmpty(() => filingContainer, filingContainer);

            var builder = Request(HttpMethod.Post, documentId)
                .AddBodyParameter(new ActionParameter(ActionParameter.Copy))
                .AddBodyParameter(isCabinetDestination
                    ? new RequestParameter<string>("cabinet", filingContainer)
                    : new DestinationParameter(filingContainer, false))
                .AddBodyParameter(new RequestParameter<bool>("addToRecent", addToRecent))
                .AddQueryParameter(new IndexingPriorityParameter(indexingPriority));
            if (!string.IsNullOrEmpty(documentName))
            {
                builder.AddBodyParameter(new NameParameter(documentName));
            }

            if (documentVersion.HasValue)
            {
                builder.AddBodyParameter(new VersionParameter(documentVersion.Value));
            }

            return builder.Build<NdDocumentStat>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// PUT on id/info carrying only the new name, written by the single-object JSON formatter;
        /// both the id and the name must be non-empty.
        /// </summary>
        public OperationResult<NdDocumentStat> RenameDocument(string id, string newName)
        {
            Guard.NotNullOrEmpty(() => id, id);
            Guard.NotNullOrEmpty(() => newName, newName);

            return Request(HttpMethod.Put, id, InfoUriPart)
                .AddBodyParameter(new NewNameParameter().SetValue(newName))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>())
                .Build<NdDocumentStat>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Each Register method only forwards to LogActivity; those without a version argument pass
        /// null, so no version is sent for them.
        /// </summary>
        public OperationResult RegisterDocumentOpenedLogAction(string documentId, string historyAction, int documentVersion)
        {
            return LogActivity(documentId, historyAction, documentVersion);
        }

        public OperationResult RegisterDocumentPrintLogAction(string documentId, string historyAction, int documentVersion)
        {
            return LogActivity(documentId, historyAction, documentVersion);
        }

        public OperationResult RegisterDocumentCopiedLogAction(string documentId, string historyAction)
        {
            return LogActivity(documentId, historyAction, null);
        }

        public OperationResult RegisterDocumentHistoryAction(string documentId, string historyAction)
        {
            return LogActivity(documentId, historyAction, null);
        }

        public OperationResult RegisterDocumentSavedLogAction(string documentId, string historyAction)
        {
            return LogActivity(documentId, historyAction, null);
        }

        public OperationResult RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction)
        {
            return LogActivity(documentId, historyAction, documentVersion);
        }

        public OperationResult RegisterDocumentEmailLinkAction(string documentId, string historyAction)
        {
            return LogActivity(documentId, historyAction, null);
        }

        /// <summary>
        /// GET on resourceId/grant_access_request_info; only the resource id is checked.
        /// </summary>
        public OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => resourceId, resourceId);

            return Request(HttpMethod.Get, resourceId, GrantAccessRequestInfoUriPart)
                .Build<GrantAccessRequestInfo>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// PUT on id/info that carries attributes when they are not null, a new name when it is
        /// non-empty, and allowClosed when it is set. With all three absent, the PUT has an empty
        /// body.
        /// </summary>
        public OperationResult<NdDocumentStat> UpdateDocumentInfo(string id, IEnumerable<NdDocumentAttribute> attributes, string newName,
            bool? allowClosed = null)
        {
            Guard.NotNullOrEmpty(() => id, id);

            var builder = Request(HttpMethod.Put, id, InfoUriPart)
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>());
            if (attributes != null)
            {
                builder.AddBodyParameter(new CustomAttributesParameter(attributes));
            }

            if (!string.IsNullOrEmpty(newName))
            {
                builder.AddBodyParameter(new NewNameParameter().SetValue(newName));
            }

            AddAllowClosed(builder, allowClosed);
            return builder.Build<NdDocumentStat>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Builds the URI from the request's DocumentId, DocumentVersion and "preview"; only the
        /// request object itself is checked for null.
        /// </summary>
        public OperationResult<DocumentPreviewResponse> GetPreviewUrl(DocumentPreviewRequest request, CancellationToken token = default)
        {
            Guard.NotNull(() => request, request);

            return Request(HttpMethod.Get, request.DocumentId, request.DocumentVersion, PreviewUriPart)
                .Build<DocumentPreviewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// PUT on id/info with only the freeze flag in the body, written by the single-object JSON
        /// formatter.
        /// </summary>
        public OperationResult FreezeUnfreezeDocumentAcl(string documentId, bool isFrozen)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);

            return Request(HttpMethod.Put, documentId, InfoUriPart)
                .AddBodyParameter(new FreezAclParameter().SetValue(isFrozen))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>())
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// POST on id/links with the ids to link in the body; the collection must not be null.
        /// </summary>
        public OperationResult LinkDocuments(string documentId, IEnumerable<string> documentsForLinking)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNull(() => documentsForLinking, documentsForLinking);

            return Request(HttpMethod.Post, documentId, LinksUriPart)
                .AddBodyParameter(new LinksParameter(documentsForLinking))
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// PUT on id/creMod. The whole NdDocumentInformation is the single body parameter, with an
        /// empty name, written by the multi-object JSON formatter. An indexing priority is added
        /// only when given.
        /// </summary>
        public OperationResult PutCreModInfo(string documentId, NdDocumentInformation data, int? indexingPriority = null,
            CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNull(() => data, data);

            var builder = Request(HttpMethod.Put, documentId, CreModUriPart)
                .AddBodyParameter(new RequestParameter<NdDocumentInformation>(string.Empty, data, true))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonMultiObjectFormatter>());
            if (indexingPriority.HasValue)
            {
                builder.AddQueryParameter(new IndexingPriorityParameter(indexingPriority.Value));
            }

            return builder.Build<object>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// POST with the secured-link action. Each option is added only when it has a value, and an
        /// empty password is also left out, so a call with only documentId sends just the action.
        /// </summary>
        public OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password = null, DateTime? expirationDate = null,
            bool? download = null, int? version = null, bool? @lock = null, bool? notifyMe = null)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);

            var builder = Request(HttpMethod.Post, documentId)
                .AddBodyParameter(new ActionParameter(ActionParameter.SecuredLink));
            if (!string.IsNullOrEmpty(password))
            {
                builder.AddBodyParameter(new PasswordParameter(password));
            }

            if (expirationDate.HasValue)
            {
                builder.AddBodyParameter(new ExpirationDateParameter(expirationDate.Value));
            }

            if (download.HasValue)
            {
                builder.AddBodyParameter(new DownloadParameter(download.Value));
            }

            if (version.HasValue)
            {
                builder.AddBodyParameter(new VersionParameter(version.Value));
            }

            if (@lock.HasValue)
            {
                builder.AddBodyParameter(new LockParameter(@lock.Value));
            }

            if (notifyMe.HasValue)
            {
                builder.AddBodyParameter(new NotifyMeParameter(notifyMe.Value));
            }

            return builder.Build<SecuredLinkModel>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Every request in the class starts here: a new builder from the factory gets this
        /// controller as initial data and the HTTP method. The parts are then appended in argument
        /// order; called with no parts, the URI has no part beyond what the builder adds itself.
        /// </summary>
        private IRequestBuilder Request(HttpMethod method, params string[] uriParts)
        {
            var builder = requestBuilderFactory.Get().SetInitialData(this).SetMethod(method);
            foreach (var part in uriParts)
            {
                builder.AddUriPart(part);
            }

            return builder;
        }

        /// <summary>
        /// Shared body for creating a document. It sends the create action, a name and extension
        /// split from fileName, the cabinet or destination target, addToRecent and checkOut.
        /// Profile attributes and permissions are sent only when not null.
        /// </summary>
        private IRequestBuilder NewDocumentRequest(string directoryId, bool isCabinetDestination, string fileName,
            IEnumerable<NdDocumentAttribute> attributes, IEnumerable<NdDocumentPermission> permissions, bool addToRecent, bool checkOut)
        {
            // The split uses Path: "Report.final.docx" gives the name "Report.final" and the
            // extension "docx" after TrimStart. A name with no extension sends an empty extension,
            // and a null fileName sends null.
            var builder = Request(HttpMethod.Post)
                .AddBodyParameter(new ActionParameter(ActionParameter.Create))
                .AddBodyParameter(new NameParameter(Path.GetFileNameWithoutExtension(fileName)))
                .AddBodyParameter(new RequestParameter<string>("extension", Path.GetExtension(fileName)?.TrimStart('.')))
                .AddBodyParameter(isCabinetDestination
                    ? new RequestParameter<string>("cabinet", directoryId)
                    : new DestinationParameter(directoryId, false))
                .AddBodyParameter(new RequestParameter<bool>("addToRecent", addToRecent))
                .AddBodyParameter(new RequestParameter<bool>("checkOut", checkOut));
            if (attributes != null)
            {
                builder.AddBodyParameter(new DocumentProfileParameter().SetAttributes(attributes));
            }

            if (permissions != null)
            {
                builder.AddBodyParameter(new AccessControlListParameter().SetPermissions(permissions));
            }

            return builder;
        }

        /// <summary>
        /// Shared query for a POST on id/new, which checks the id itself. The extension,
        /// description and all five flags are always sent, with verName only when non-empty and
        /// sourceVersion only when given. Callers then add the check-out state or the file part.
        /// </summary>
        private IRequestBuilder NewVersionRequest(string id, string extension, string description, string versionName, bool isOfficial,
            bool isSubVersion, bool addToRecent, int? sourceVersion, bool checkOut, bool copyContent, int indexingPriority)
        {
            Guard.NotNullOrEmpty(() => id, id);

            var builder = Request(HttpMethod.Post, id, NewVersionUriPart)
                .AddQueryParameter(new RequestParameter<string>("extension", extension))
                .AddQueryParameter(new RequestParameter<string>("description", description))
                .AddQueryParameter(new RequestParameter<bool>("official", isOfficial))
                .AddQueryParameter(new RequestParameter<bool>("subVersion", isSubVersion))
                .AddQueryParameter(new RequestParameter<bool>("addToRecent", addToRecent))
                .AddQueryParameter(new RequestParameter<bool>("checkOut", checkOut))
                .AddQueryParameter(new RequestParameter<bool>("copyContent", copyContent))
                .AddQueryParameter(new IndexingPriorityParameter(indexingPriority));
            if (!string.IsNullOrEmpty(versionName))
            {
                builder.AddQueryParameter(new RequestParameter<string>("verName", versionName));
            }

            if (sourceVersion.HasValue)
            {
                builder.AddQueryParameter(new RequestParameter<int>("sourceVersion", sourceVersion.Value));
            }

            return builder;
        }

        /// <summary>
        /// POST on the document id with the log-activity action and the history action text; a
        /// version is added only when given, and the default client is used without a cancellation
        /// token.
        /// </summary>
        private OperationResult LogActivity(string documentId, string historyAction, int? documentVersion)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);

            var builder = Request(HttpMethod.Post, documentId)
                .AddBodyParameter(new ActionParameter(ActionParameter.LogActivity))
                .AddBodyParameter(new LogActionParameter(historyAction));
            if (documentVersion.HasValue)
            {
                builder.AddBodyParameter(new VersionParameter(documentVersion.Value));
            }

            return builder.Build<object>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// A null allowClosed adds nothing; true or false is sent as a query parameter.
        /// </summary>
        private static void AddAllowClosed(IRequestBuilder builder, bool? allowClosed)
        {
            if (allowClosed.HasValue)
            {
                builder.AddQueryParameter(new RequestParameter<bool>("allowClosed", allowClosed.Value));
            }
        }

        /// <summary>
        /// The headers go as a pair: if either the algorithm or the checksum is null or empty,
        /// neither header is added.
        /// </summary>
        private static void AddChecksum(IRequestBuilder builder, string checksumAlgorithm, string checksum)
        {
            if (!string.IsNullOrEmpty(checksumAlgorithm) && !string.IsNullOrEmpty(checksum))
            {
                builder.AddHeader("x-checksum-algorithm", checksumAlgorithm).AddHeader("x-checksum", checksum);
            }
        }
    }
}
