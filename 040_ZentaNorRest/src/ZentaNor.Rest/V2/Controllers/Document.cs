/*
 * Wraps the V2 document endpoints, where every request method builds one HTTP call through the
 * Request helper, adds query, body or header parameters, and executes it on the provider's default
 * client. Request starts a builder from the factory, gives it this controller as initial data, and
 * appends URI segments in the order passed. Optional inputs are usually sent only when present, so
 * null and empty lists or strings leave the parameter out; a few nulls are swapped for defaults
 * instead. Multipart uploads take three calls: InitiateMultipartUpload yields a Guid,
 * UploadDocumentPart sends each numbered part under that Guid, and CompleteMultipartUpload
 * finalizes it and returns the document model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V2.Parameters;

namespace ZentaNor.Rest.V2.Controllers
{
    /// <summary>
    /// Documents services of the V2 API: lists, information, legal hold, versions, attachments, copies and the multipart upload
    /// (initiate, upload the parts, complete).
    /// </summary>
    public class Document : IDocument, IControllerMetadata
    {
        private const string InfoUriPart = "info";
        private const string RecentUriPart = "recent";
        private const string PredictedUriPart = "predicted";
        private const string LockUriPart = "lock";
        private const string AttachmentUriPart = "attachment";
        private const string CopyUriPart = "copy";
        private const string UploadUriPart = "upload";
        private const string CompleteUriPart = "complete";
        /// <summary>
        /// Header names for upload checksums: InitiateMultipartUpload can send the algorithm alone,
        /// while AddChecksum sends both headers or neither.
        /// </summary>
        private const string ChecksumAlgorithmHeader = "x-checksum-algorithm";
        private const string ChecksumHeader = "x-checksum";

        /// <summary>
        /// Injected collaborators: the factory supplies a builder for each request, the provider's
        /// default client executes every call, and the formatter factory picks the body encoding
        /// per endpoint.
        /// </summary>
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;

        public Document(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        public ApiVersion ApiVersion => ApiVersion.V2;

        /// <summary>
        /// Evaluates to the literal class name, so the base segment is "Document".
        /// </summary>
        public string BaseUrlPart => nameof(Document);

        public OperationResult<ListViewResponse> Recent(RecentDocumentType type, string extensionsFilter, int top, int? skip, List<int> attributes,
            IList<OptionalAttributes> select = null, int? sortingField = null, SortingDirection? sortingDirection = null, CancellationToken token = default)
        {
            // Select is always sent: a null select falls back to the default document list
            // attributes, and any attribute ids are appended after it by SelectOf.
            var builder = Request(HttpMethod.Get, RecentUriPart)
                .AddQueryParameter(new RequestParameter<string>("type", type.ToString()))
                .AddQueryParameter(new TopParameter(top))
                .AddQueryParameter(SelectOf(select ?? SelectParameter.DefaultDocumentListAttributes, attributes));
            // Skip is sent only when given, so null is left out rather than sent as zero.
            if (skip.HasValue)
            {
                builder.AddQueryParameter(new RequestParameter<int>("skip", skip.Value));
            }

            // A null, empty or whitespace-only filter adds no filter parameter.
            if (!string.IsNullOrWhiteSpace(extensionsFilter))
            {
                builder.AddQueryParameter(new FilterParameter().AddExtensions(extensionsFilter, true));
            }

            // Ordering needs both values; if only the field or only the direction is given, no
            // order parameter is sent.
            if (sortingField.HasValue && sortingDirection.HasValue)
            {
                builder.AddQueryParameter(new OrderByParameter(sortingField.Value, sortingDirection.Value));
            }

            return builder.Build<ListViewResponse>().Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult<DocumentModel> Info(string id, IEnumerable<OptionalAttributes> select, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);

            var builder = Request(HttpMethod.Get, id, InfoUriPart);
            // Unlike Recent, there is no default select here: null and empty both send the request
            // without a select parameter.
            if (select != null && select.Any())
            {
                builder.AddQueryParameter(new SelectParameter().AppendValue(select));
            }

            return builder.Build<DocumentModel>().Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult Lock(string id, string comment)
        {
            Guard.NotNullOrEmpty(() => id, id);

            // A null comment becomes an empty string, so the JSON body always carries a comment
            // field. Lock and Unlock take no cancellation token, so Execute is called without one.
            return Request(HttpMethod.Post, id, LockUriPart)
                .AddBodyParameter(new RequestParameter<string>("comment", comment ?? string.Empty))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>())
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult Unlock(string id)
        {
            Guard.NotNullOrEmpty(() => id, id);

            return Request(HttpMethod.Delete, id, LockUriPart).Build<object>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Promote and Demote differ only in the action segment that ChangeLatestVersion places
        /// after the id.
        /// </summary>
        public OperationResult<DocumentModel> Promote(string id, int? versionNumber = null, List<OptionalAttributes> optionalAttributes = null)
        {
            return ChangeLatestVersion("promote", id, versionNumber, optionalAttributes);
        }

        public OperationResult<DocumentModel> Demote(string id, int? versionNumber = null, List<OptionalAttributes> optionalAttributes = null)
        {
            return ChangeLatestVersion("demote", id, versionNumber, optionalAttributes);
        }

        public OperationResult<PredictedDocumentsResponse> Predicted(CancellationToken token = default)
        {
            // Always requests the default document list attributes; the caller cannot change the
            // selection.
            return Request(HttpMethod.Get, PredictedUriPart)
                .AddQueryParameter(new SelectParameter().AppendValue(SelectParameter.DefaultDocumentListAttributes))
                .Build<PredictedDocumentsResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult<DocumentAttachment> UpdateDocumentAttachment(string documentId, string attachmentName, string attachmentExtension,
            string attachmentDescription, string sourceFileName, string attachmentType = null)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNullOrEmpty(() => sourceFileName, sourceFileName);

            // Multipart body with name, extension, description and the file's contents. The file
            // at sourceFileName is opened here, before the request is built or sent, so a missing
            // file fails at this point.
            var builder = Request(HttpMethod.Put, documentId, AttachmentUriPart)
                .AddBodyParameter(new NameParameter(attachmentName))
                .AddBodyParameter(new RequestParameter<string>("extension", attachmentExtension))
                .AddBodyParameter(new DescriptionParameter(attachmentDescription))
                .AddBodyParameter(new RequestParameter<Stream>("file", File.OpenRead(sourceFileName)))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>());
            // The type field is added only when non-empty, so null and empty strings are both
            // omitted.
            if (!string.IsNullOrEmpty(attachmentType))
            {
                builder.AddBodyParameter(new RequestParameter<string>("type", attachmentType));
            }

            return builder.Build<DocumentAttachment>().Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<DocumentModel> CreateDocumentCopy(string documentId, CopyDocumentRequest copyDocumentRequest)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNull(() => copyDocumentRequest, copyDocumentRequest);

            // Posts the copy request to {id}/copy as JSON and returns the resulting document
            // model.
            return Request(HttpMethod.Post, documentId, CopyUriPart)
                .AddBodyParameter(new CopyDocumentRequestParameter(copyDocumentRequest))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonFirstObjectFormatter>())
                .Build<DocumentModel>()
                .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<Guid> InitiateMultipartUpload(string documentId, int? versionNumber, DateTime? ifUnmodifiedSince,
            InitiateMultipartUploadArguments uploadArguments, string checksumAlgorithm, CancellationToken cancellationToken)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            Guard.NotNull(() => uploadArguments, uploadArguments);

            // The URI is {id}/upload, or {id}/{version}/upload when a version is given; for
            // example id "abc" with version 3 gives abc/3/upload.
            var builder = Request(HttpMethod.Post, documentId);
            if (versionNumber.HasValue)
            {
                builder.AddUriPart(versionNumber.Value.ToString());
            }

            // The upload arguments are sent as a JSON body with the JSON multi-object formatter.
            builder.AddUriPart(UploadUriPart)
                .AddBodyParameter(new RequestParameter<InitiateMultipartUploadArguments>(string.Empty, uploadArguments, true))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonMultiObjectFormatter>());
            if (ifUnmodifiedSince.HasValue)
            {
                // The timestamp is converted to UTC and formatted with the "R" pattern, the RFC
                // 1123 form used by HTTP dates.
                builder.AddHeader("If-Unmodified-Since", ifUnmodifiedSince.Value.ToUniversalTime().ToString("R"));
            }

            // Only the algorithm header is sent here; no checksum value accompanies it at this
            // stage.
            if (!string.IsNullOrEmpty(checksumAlgorithm))
            {
                builder.AddHeader(ChecksumAlgorithmHeader, checksumAlgorithm);
            }

            return builder.Build<Guid>().Execute(clientProvider.GetDefaultClient(), cancellationToken);
        }

        /// <summary>
        /// The stream factory is called once, while the request is built, so it must return a
        /// readable stream for this part each time the method runs.
        /// </summary>
        public OperationResult UploadDocumentPart(Guid uploadId, int partNumber, Func<Stream> contentStreamRetrieveFunc, bool isLast, string checksum,
            string checksumAlgorithm, CancellationToken cancellationToken)
        {
            Guard.NotNull(() => contentStreamRetrieveFunc, contentStreamRetrieveFunc);

            // The URI is upload/{uploadId}/{partNumber}, and isLast travels as a query parameter
            // that marks the final part.
            var builder = Request(HttpMethod.Put, UploadUriPart, uploadId.ToString(), partNumber.ToString())
                .AddQueryParameter(new RequestParameter<bool>("isLast", isLast))
                .AddBodyParameter(new RequestParameter<Stream>("file", contentStreamRetrieveFunc()))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<MultipartFormatter>());
            // Checksum headers are added only when both the algorithm and the checksum are
            // non-empty; if either is missing, neither header is sent.
            AddChecksum(builder, checksumAlgorithm, checksum);

            return builder.Build<object>().Execute(clientProvider.GetDefaultClient(), cancellationToken);
        }

        public OperationResult<DocumentModel> CompleteMultipartUpload(Guid uploadId, IEnumerable<FinalizeUploadPartChecksumModel> uploadedPartsData,
            IList<OptionalAttributes> selectAttributes, string checksum, CancellationToken cancellationToken)
        {
            // A null parts list is replaced by an empty sequence, so the JSON body always carries
            // a parts field.
            var builder = Request(HttpMethod.Post, UploadUriPart, uploadId.ToString(), CompleteUriPart)
                .AddBodyParameter(new RequestParameter<IEnumerable<FinalizeUploadPartChecksumModel>>("parts",
                    uploadedPartsData ?? Enumerable.Empty<FinalizeUploadPartChecksumModel>()))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>());
            // Unlike part uploads, the whole-file checksum goes in the body, not in a header, and
            // only when non-empty.
            if (!string.IsNullOrEmpty(checksum))
            {
                builder.AddBodyParameter(new RequestParameter<string>("checksum", checksum));
            }

            // Selected attributes shape the returned document model and are left out when null or
            // empty.
            if (selectAttributes != null && selectAttributes.Any())
            {
                builder.AddQueryParameter(new SelectParameter().AppendValue(selectAttributes));
            }

            return builder.Build<DocumentModel>().Execute(clientProvider.GetDefaultClient(), cancellationToken);
        }

        /// <summary>
        /// Shared by Promote and Demote; for example, action "promote", id "abc" and version 2 post
        /// to abc/promote/2, and without a version the URI ends at abc/promote.
        /// </summary>
        private OperationResult<DocumentModel> ChangeLatestVersion(string action, string id, int? versionNumber, List<OptionalAttributes> optionalAttributes)
        {
            Guard.NotNullOrEmpty(() => id, id);

            var builder = Request(HttpMethod.Post, id, action);
            if (versionNumber.HasValue)
            {
                builder.AddUriPart(versionNumber.Value.ToString());
            }

            if (optionalAttributes != null && optionalAttributes.Any())
            {
                builder.AddQueryParameter(new SelectParameter().AppendValue(optionalAttributes));
            }

            return builder.Build<DocumentModel>().Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Segments are appended in argument order after whatever the builder sets up from the
        /// initial data, so callers pass them in URI order.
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
        /// Attribute ids are appended after the enum selection, and only when the list is non-null
        /// and non-empty.
        /// </summary>
        private static SelectParameter SelectOf(IEnumerable<OptionalAttributes> select, IEnumerable<int> attributeIds)
        {
            var selectParameter = new SelectParameter().AppendValue(select);
            if (attributeIds != null && attributeIds.Any())
            {
                selectParameter.AppendValue(attributeIds);
            }

            return selectParameter;
        }

        private static void AddChecksum(IRequestBuilder builder, string checksumAlgorithm, string checksum)
        {
            if (!string.IsNullOrEmpty(checksumAlgorithm) && !string.IsNullOrEmpty(checksum))
            {
                builder.AddHeader(ChecksumAlgorithmHeader, checksumAlgorithm).AddHeader(ChecksumHeader, checksum);
            }
        }
    }
}
