/*
 * Passes each step of a multipart document upload straight to the V2 document endpoints of the
 * injected REST facade. It adds no checks, retries or mapping, so results, failures and
 * cancellation behaviour are whatever the facade returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.SyncClient.Common.DocumentUploader
{
	/// <inheritdoc />
	internal class DocumentUploaderRestApiService : IDocumentUploaderRestApiService
	{
		private readonly IRestApiFacade restApiFacade;

		public DocumentUploaderRestApiService(IRestApiFacade restApiFacade)
		{
			this.restApiFacade = restApiFacade;
		}

		/// <summary>
		/// Starts the sequence: the returned Guid is the upload id that the part and completion
		/// calls below take as their first argument.
		/// </summary>
		public OperationResult<Guid> InitiateMultipartUpload(string documentId, int? versionNumber, DateTime? ifUnmodifiedSince, InitiateMultipartUploadArguments uploadArguments, string checksumAlgorithm,
			CancellationToken cancellationToken = default)
		{
			return restApiFacade.V2.Document.InitiateMultipartUpload(documentId, versionNumber, ifUnmodifiedSince, uploadArguments, checksumAlgorithm, cancellationToken);
		}

		/// <summary>
		/// Takes a factory instead of an open stream, so the facade decides when the part's content
		/// stream is obtained. The caller marks the final part with isLast.
		/// </summary>
		public OperationResult UploadDocumentPart(Guid uploadId, int partNumber, Func<Stream> contentStreamRetrieveFunc, bool isLast,
			string checksum, string checksumAlgorithm, CancellationToken cancellationToken = default)
		{
			return restApiFacade.V2.Document.UploadDocumentPart(uploadId, partNumber, contentStreamRetrieveFunc, isLast, checksum, checksumAlgorithm, cancellationToken);
		}

		/// <summary>
		/// Finishes the upload named by the Guid from InitiateMultipartUpload, using the per-part
		/// checksum data gathered while the parts were sent.
		/// </summary>
		public OperationResult<DocumentModel> CompleteMultipartUpload(Guid uploadId, IEnumerable<FinalizeUploadPartChecksumModel> uploadedPartsData, IList<OptionalAttributes> selectAttributes,
			string checksum, CancellationToken cancellationToken = default)
		{
			return restApiFacade.V2.Document.CompleteMultipartUpload(uploadId, uploadedPartsData, selectAttributes, checksum, cancellationToken);
		}
	}
}
