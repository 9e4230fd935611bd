/*
 * Adapts the REST facade's V2 document endpoints to the uploader's service interface and forwards
 * every argument unchanged. A multipart upload uses the calls in order. InitiateMultipartUpload
 * returns the upload id. UploadDocumentPart sends each numbered part under that id, with isLast
 * marking the final part. CompleteMultipartUpload finishes with the per-part checksum data and
 * returns the document model. The class's Aspect attributes attach refresh-token and
 * operation-error decorators for OperationResult return types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DecoratorAddin.Attributes;
using ZentaNor.Decorators.Contract;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.DocumentUploaderIntegration
{
	/// <summary>
	/// Rest api service for <see cref="IMultipartDocumentUploader"/>
	/// </summary>
	[Aspect(Decorators = new[] { typeof(IRefreshTokenDecorator) }, ReturnTypes = new[] { typeof(OperationResult) }, AspectPriority = 2)]
	[Aspect(Decorators = new[] { typeof(IOperationErrorDecorator) }, ReturnTypes = new[] { typeof(OperationResult) }, AspectPriority = 1)]
	public class DocumentUploaderRestApiService : IDocumentUploaderRestApiService
	{
		#region Fields

		// This is the only dependency, and every method delegates to its V2.Document endpoints.
		private readonly IRestApiFacade restApiFacade;

		#endregion

		#region Constructors and Destructors

		public DocumentUploaderRestApiService(IRestApiFacade restApiFacade)
		{
			this.restApiFacade = restApiFacade;
		}

		#endregion

		#region Public Methods and Operators

		// Returns the Guid upload id that the part and completion calls need. The size, extension
		// and options in uploadArguments travel to the server as given.
		public OperationResult<Guid> InitiateMultipartUpload(
																string documentId,
																int? versionNumber,
																DateTime? ifUnmodifiedSince,
																InitiateMultipartUploadArguments uploadArguments,
																string checksumAlgorithm,
																CancellationToken cancellationToken = default(CancellationToken)) =>
			this.restApiFacade.V2.Document.InitiateMultipartUpload(documentId,
																	versionNumber,
																	ifUnmodifiedSince,
																	uploadArguments,
																	checksumAlgorithm,
																	cancellationToken);

		// Content is passed as a factory rather than a stream, so the facade opens the stream
		// itself when it sends the part.
		public OperationResult UploadDocumentPart(
													Guid uploadId,
													int partNumber,
													Func<Stream> contentStreamRetrieveFunc,
													bool isLast,
													string checksum,
													string checksumAlgorithm,
													CancellationToken cancellationToken = default(CancellationToken)) =>
			this.restApiFacade.V2.Document.UploadDocumentPart(
																uploadId,
																partNumber,
																contentStreamRetrieveFunc,
																isLast,
																checksum,
																checksumAlgorithm,
																cancellationToken);

		// Finishes the upload identified by uploadId and yields the DocumentModel that the
		// helper's converters turn into their output types.
		public OperationResult<DocumentModel> CompleteMultipartUpload(
																		Guid uploadId,
																		IEnumerable<FinalizeUploadPartChecksumModel> uploadedPartsData,
																		IList<OptionalAttributes> selectAttributes,
																		string checksum,
																		CancellationToken cancellationToken = default(CancellationToken)) =>
			this.restApiFacade.V2.Document.CompleteMultipartUpload(uploadId, uploadedPartsData, selectAttributes, checksum, cancellationToken);

		#endregion
	}
}
