/*
 * Carries out document downloads, uploads, metadata lookups and check-in/checkout by delegating to
 * a REST facade, an adapter and upload helpers. Every remote call other than multipart uploads
 * runs through restApiWrapper.MakeRequestSafe. Downloads prepare the target file on disk and then
 * stream the content into it. Uploads take the V1 or multipart path according to a repository size
 * check on the local file, and multipart progress is republished on the event stream as version
 * upload notifications. Besides the injected collaborators, which the constructor stores, the
 * class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Interfaces.DocumentUploaderIntegration;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Decorators.Caching;
using ZentaNor.DocumentUploader.Contracts.Models;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using OperationStatus = ZentaNor.Rest.Contracts.Enums.OperationStatus;
using IDocument = ZentaNor.NdClick.Contracts.Interfaces.Api.IDocument;

namespace ZentaNor.NdClickClient.Api
{
	/// <summary>
	/// Each public method is independent of the others, so callers may invoke them in any order.
	/// </summary>
	public class Document : IDocument
	{
		private readonly IRestApiFacade restApiFacade;
		private readonly IZentaNorAdapter zentaNorAdapter;
		private readonly IRestApiWrapper restApiWrapper;
		private readonly INdClickFunctionality ndClickFunctionality;
		private readonly ICacheManager cacheManager;
		private readonly IRepositoryOptionsHelper repositoryOptionsHelper;
		private readonly IMultipartDocumentUploaderHelper multipartDocumentUploaderHelper;
		private readonly IFileInfoHelper fileInfoHelper;
		private readonly IResponseConverter<NdDocumentStat, DocumentModel> documentModelConverter;
		private readonly IEventStream eventStream;
		private readonly IDateTimeHelper dateTimeHelper;

		public Document(IRestApiFacade restApiFacade, 
			IZentaNorAdapter zentaNorAdapter, 
			IRestApiWrapper restApiWrapper, 
			INdClickFunctionality ndClickFunctionality, 
			ICacheManager cacheManager, 
			IRepositoryOptionsHelper repositoryOptionsHelper, 
			IMultipartDocumentUploaderHelper multipartDocumentUploaderHelper, 
			IFileInfoHelper fileInfoHelper, 
			IResponseConverter<NdDocumentStat, DocumentModel> documentModelConverter,
			IEventStream eventStream,
			IDateTimeHelper dateTimeHelper)
		{
			this.restApiFacade = restApiFacade;
			this.zentaNorAdapter = zentaNorAdapter;
			this.restApiWrapper = restApiWrapper;
			this.ndClickFunctionality = ndClickFunctionality;
			this.cacheManager = cacheManager;
			this.repositoryOptionsHelper = repositoryOptionsHelper;
			this.multipartDocumentUploaderHelper = multipartDocumentUploaderHelper;
			this.fileInfoHelper = fileInfoHelper;
			this.documentModelConverter = documentModelConverter;
			this.eventStream = eventStream;
			this.dateTimeHelper = dateTimeHelper;
		}

		/// <summary>
		/// When docNum is given, the envelope id is rewritten with GetFormattedEnvelopeId before
		/// the adapter reads the given version.
		/// </summary>
		public async Task Download(string file, string envId, int version, int? docNum = null, string attachmentId = null, bool? addToRecent = null, bool? chunkedTransfer = null, NameValueCollection additional = null)
		{
			// Attributes are reset to Normal first, so that a read-only or hidden file left by an
			// earlier download can be truncated and overwritten.
			if (File.Exists(file))
				File.SetAttributes(file, FileAttributes.Normal);

			if (docNum.HasValue)
				envId = envId.GetFormattedEnvelopeId(docNum.Value);

			// The path must contain a directory part, because CreateDirectory throws on the empty
			// string that GetDirectoryName returns for a bare file name such as "a.txt".
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// File.Create truncates any existing file to zero length and its handle is closed.
			// This matters because File.OpenWrite below does not truncate, so a shorter download
			// would otherwise leave stale trailing bytes from the previous content.
			File.Create(file).NullCheck(x => x.Close());

			using (var stream = File.OpenWrite(file))
			{
				(await restApiWrapper.MakeRequestSafe(() => zentaNorAdapter.ReadDocument(envId, version, stream, false, CancellationToken.None))).ThrowException();
			}
		}

		public async Task DownloadAttachment(string file, string envId, string attachmentId = null, int? docNum = null, int? version = null, bool? addToRecent = null, bool? chunkedTransfer = null, NameValueCollection additional = null)
		{
			// Prepares the file the same way as Download, creating the folder and truncating the
			// file so the attachment replaces the old bytes completely, but it does not reset the
			// file's attributes first.
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.Create(file).NullCheck(x => x.Close());

			using (var stream = File.OpenWrite(file))
			{
				(await restApiWrapper.MakeRequestSafe(() => zentaNorAdapter.ReadAttachment(envId, attachmentId, stream))).ThrowException();
			}
		}

		public async Task<DocumentModel> GetDocumentInfo(string documentId, List<OptionalAttributes> requestedAttributes = null, NameValueCollection extraQueryArguments = null)
		{
			// The invalidated expression mirrors the request on the next line, including
			// documentId and requestedAttributes, so that the cached entry for exactly this call
			// is dropped and fresh info is fetched.
			cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(() => restApiFacade.V2.Document.Info(documentId, requestedAttributes, CancellationToken.None));
			var apiResult = await restApiWrapper.MakeRequestSafe(() => restApiFacade.V2.Document.Info(documentId, requestedAttributes, CancellationToken.None));
			// When the wrapped result carries no value, callers get null instead of an exception.
			return apiResult.HasResult ? apiResult.Result : null;
		}

		public async Task<OperationResult<NdDocumentStat>> PutDocument(bool newVersion,
			string documentId,
			bool addToRecent,
			int version,
			string docLocation,
			string repositoryId,
			string description = null,
			string extension = null,
			bool contentServerSupported = false,
			bool isSubVersion = false,
			string verName = null,
			bool isOfficial = false,
			DateTime? modified = null)
		{
			// The size of the local file at docLocation decides which upload route the repository
			// allows.
			var uploadedFileSize = this.fileInfoHelper.GetFileSize(docLocation);
			switch (repositoryOptionsHelper.CheckUploadAllowedRepositoryId(repositoryId, uploadedFileSize))
			{
				case UploadSizeValidationResult.V1Upload:
					return await CallV1Upload(newVersion, documentId, addToRecent, version, docLocation, description,
						extension, contentServerSupported, isSubVersion, verName, isOfficial, modified);

				// The guarded case comes first, so a multipart upload that also needs a new
				// version is created through this helper. A multipart upload without a new version
				// falls through to the next case.
				case UploadSizeValidationResult.MultipartUpload when newVersion:
					// Task.Run moves the synchronous helper onto the thread pool. Each upload gets
					// a fresh Guid string, and its progress is routed to ProgressCallback keyed by
					// documentId and version.
					return await Task.Run(() => multipartDocumentUploaderHelper.CreateNewVersionAndCallMultipartUpload<NdDocumentStat>(
						documentId,
						version,
						modified,
						null,
						extension,
						description,
						verName,
						isSubVersion,
						CheckOutState.ShouldBeCheckedOutByCurrentUser,
						addToRecent,
						false,
						false,
						isOfficial,
						ndClickFunctionality.GetStoredNdClickUserId(),
						docLocation,
						docLocation,
						(sender, args) => this.ProgressCallback(documentId, version, args),
						this.documentModelConverter, true, true,
						Guid.NewGuid().ToString()));
				case UploadSizeValidationResult.MultipartUpload:
					return await Task.Run(() => multipartDocumentUploaderHelper.CallMultipartUpload<NdDocumentStat>(
						documentId,
						version,
						modified,
						null,
						addToRecent,
						false,
						false,
						isOfficial,
						ndClickFunctionality.GetStoredNdClickUserId(),
						docLocation,
						docLocation,
						(sender, args) => this.ProgressCallback(documentId, version, args),
						this.documentModelConverter, false, true, Guid.NewGuid().ToString()));
				// An oversized file is reported as a BadRequest result carrying the localized
				// message rather than as an exception.
				case UploadSizeValidationResult.TooBig:
					return OperationResultExtensions.ToEmptyResult<NdDocumentStat>(new OperationResult(Resources.FileTooBigUploadErrorMessage,
						OperationStatus.BadRequest));
				// Any validation result not handled above throws.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Builds the call as a delegate so that MakeRequestSafe can invoke it. When newVersion is
		/// true, a version is created and uploaded in one request; otherwise the existing version
		/// is updated from docLocation.
		/// </summary>
		private async Task<OperationResult<NdDocumentStat>> CallV1Upload(bool newVersion, string documentId, bool addToRecent, int version,
			string docLocation, string description = null, string extension = null, bool contentServerSupported = false, bool isSubVersion = false,
			string verName = null, bool isOfficial = false, DateTime? modified = null)
		{
			Func<OperationResult<NdDocumentStat>> documentSaveCall;
			if (newVersion)
			{
				documentSaveCall = () => restApiFacade.V1.Document.CreateAndUploadDocumentVersion(documentId, extension, description, isOfficial, addToRecent, version,
					true, docLocation, true, contentServerSupported, isSubVersion, verName, modified,
					110);
			}
			else
			{
				documentSaveCall = () => restApiFacade.V1.Document.UpdateDocumentVersion(documentId, version, docLocation, null, addToRecent,
					false, false, false, null, null, contentServerSupported,
					isOfficial, modified, CancellationToken.None,
					110);
			}

			return await restApiWrapper.MakeRequestSafe(documentSaveCall);
		}

		/// <summary>
		/// Converts helper progress into a notification on the event stream.
		/// </summary>
		private void ProgressCallback(string envelopeId, int versionNumber, UploadProgressChangedEventArgs args)
		{
			// The percentage is floored, so 99.7 becomes 99 and stays Uploading. Only a value of
			// at least 100 produces Uploaded.
			int progressPercentage = (int) Math.Floor(args.ProgressPercentage);

			SaveStatus progressStatus = progressPercentage < 100 ? SaveStatus.Uploading : SaveStatus.Uploaded;

			// The notification carries the current time, converted from UTC ticks to local ticks.
			long utcTicks = this.dateTimeHelper.GetCurrentUtcTicks();
			long localTicks = this.dateTimeHelper.ConvertUTCToLocalTicks(utcTicks);

			this.eventStream.Push(new VersionUploadProgressNotificationMessage(envelopeId, versionNumber, null, progressPercentage, localTicks, progressStatus));
		}

		/// <summary>
		/// The data is sent through the V1 facade. The wrapped result is held locally and never
		/// reaches the caller, so failures are not reported back.
		/// </summary>
		public async Task PutCreModInfo(string documentId, NdDocumentInformation data, ICollection<string> requestedAttributes = null, NameValueCollection extraQueryArguments = null)
		{
			var apiResult = await restApiWrapper.MakeRequestSafe(() => restApiFacade.V1.Document.PutCreModInfo(documentId, data));
		}

		public async Task<NdVersionInformation> VersionInfo(string documentId, string version)
		{
			// int.TryParse leaves versionInt at 0 when the text does not parse. For example, "3"
			// requests version 3, while "abc" or null requests version 0.
			var versionInt = 0;
			int.TryParse(version, out versionInt);
			var apiResult = await restApiWrapper.MakeRequestSafe(() => restApiFacade.V1.Document.GetVersionInfo(documentId, versionInt, CancellationToken.None, false));
			return apiResult.HasResult ? apiResult.Result : null;
		}

		public async Task<object> CheckInDocument(string documentId)
		{
			// The wrapped check-in result is returned as object, and the stored user id is passed
			// along with the document id.
			return await restApiWrapper.MakeRequestSafe(() => zentaNorAdapter.Checkin(documentId, ndClickFunctionality.GetStoredNdClickUserId()));
		}

		public async Task<OperationResult<NdDocumentStat>> Checkout(string id, bool addToRecent, int? version = null, string comment = null)
		{
			// The stored user id is sent with the checkout. A null version is passed through
			// unchanged to the V1 facade.
			return await restApiWrapper.MakeRequestSafe(() => restApiFacade.V1.Document.Checkout(id, addToRecent, version, ndClickFunctionality.GetStoredNdClickUserId()));
		}
	}
}
