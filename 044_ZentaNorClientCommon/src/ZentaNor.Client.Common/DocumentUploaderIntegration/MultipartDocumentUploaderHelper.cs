/*
 * Uploads a local file in parts as a document version and converts the resulting DocumentModel
 * into the caller's output type. Every public entry point ends in CallMultipartUploadInternal,
 * which builds the content and upload arguments, creates an uploader over the REST service, runs
 * it synchronously and cleans up by cleanupKey. The CreateNewVersion variants first create a
 * version through the adapter and upload into the version number it returns. Non-generic variants
 * convert with the injected StorageItemInfo converter; generic ones use the caller's converter.
 */
using System;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Interfaces.DocumentUploaderIntegration;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.DocumentUploaderIntegration
{
    /// <summary>
    /// MultipartUpload helper.
    /// </summary>
    public class MultipartDocumentUploaderHelper : IMultipartDocumentUploaderHelper
    {
        #region Fields

        /// <summary>
        /// Supplies the file size and last write time, and the extension derived from the original
        /// file name.
        /// </summary>
        private readonly IFileInfoHelper fileHelper;

        /// <summary>
        /// Creates one disposable uploader per upload call.
        /// </summary>
        private readonly IMultipartDocumentUploaderFactory multipartDocumentUploaderFactory;

        /// <summary>
        /// REST endpoints handed to each uploader; this class never calls them directly.
        /// </summary>
        private readonly IDocumentUploaderRestApiService documentUploaderRestApiService;

        /// <summary>
        /// Called with cleanupKey after every successful upload, and after a failed one only when
        /// requested.
        /// </summary>
        private readonly IDocumentUploaderCleanupService documentUploaderCleanupService;

        /// <summary>
        /// Used only by the CreateNewVersion variants, to create the version before uploading into
        /// it.
        /// </summary>
        private readonly IZentaNorAdapter zentaNorAdapter;

        /// <summary>
        /// Default converter for the non-generic entry points.
        /// </summary>
        private readonly IResponseConverter<StorageItemInfo, DocumentModel> storageItemInfoConverter;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Dependencies are stored as given; none is checked for null here.
        /// </summary>
        public MultipartDocumentUploaderHelper(IFileInfoHelper fileHelper,
                                               IMultipartDocumentUploaderFactory multipartDocumentUploaderFactory,
                                               IDocumentUploaderRestApiService documentUploaderRestApiService,
                                               IDocumentUploaderCleanupService documentUploaderCleanupService,
                                               IZentaNorAdapter zentaNorAdapter,
                                               IResponseConverter<StorageItemInfo, DocumentModel> storageItemInfoConverter)
        {
            this.fileHelper = fileHelper;
            this.multipartDocumentUploaderFactory = multipartDocumentUploaderFactory;
            this.documentUploaderRestApiService = documentUploaderRestApiService;
            this.documentUploaderCleanupService = documentUploaderCleanupService;
            this.zentaNorAdapter = zentaNorAdapter;
            this.storageItemInfoConverter = storageItemInfoConverter;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Call multipart upload for the document as a newest version.
        /// </summary>
        /// <param name="checkoutRequired">Set to checkout if true, leave it unchanged if false</param>
        public OperationResult<StorageItemInfo> CallMultipartUpload(string envelopeId,
                                                                    int versionNumber,
                                                                    DateTime? ifUnmodifiedSince,
                                                                    string match,
                                                                    bool addToRecent,
                                                                    bool persistEmailMetadata,
                                                                    bool persistLastModified,
                                                                    bool setOfficial,
                                                                    string userId,
                                                                    string originalFileName,
                                                                    string filePath,
                                                                    Action<object, UploadProgressChangedEventArgs> progressCallback,
                                                                    bool checkoutRequired,
                                                                    bool cleanupFailedUploads,
                                                                    string cleanupKey)
        {
            // The upload's DocumentModel is turned into StorageItemInfo by the injected converter
            // through ContinueWith.
            return CallMultipartUploadInternal(envelopeId,
                                               versionNumber,
                                               ifUnmodifiedSince,
                                               match,
                                               addToRecent,
                                               persistEmailMetadata,
                                               persistLastModified,
                                               setOfficial,
                                               userId,
                                               originalFileName,
                                               filePath,
                                               progressCallback,
                                               checkoutRequired,
                                               cleanupFailedUploads,
                                               cleanupKey)
                .ContinueWith(documentModel => storageItemInfoConverter.Convert(documentModel));
        }

        /// <summary>
		/// Call multipart upload for the document as a newest version. Creating the new version first before uploading.
		/// </summary>
		public OperationResult<StorageItemInfo> CreateNewVersionAndCallMultipartUpload(
																					string envelopeId,
																					int versionNumber,
																					DateTime? ifUnmodifiedSince,
																					string match,
																					string extension,
																					string description,
																					string versionName,
																					bool isSubVersion,
																					CheckOutState checkOutState,
																					bool addToRecent,
																					bool persistEmailMetadata,
																					bool persistLastModified,
																					bool setOfficial,
																					string userId,
																					string originalFileName,
																					string filePath,
																					Action<object, UploadProgressChangedEventArgs> progressCallback,
																					bool checkoutRequired,
																					bool cleanupFailedUploads,
                                                                                    string cleanupKey) =>
			zentaNorAdapter.CreateDocumentVersion(envelopeId, versionNumber, extension, description, versionName, false, isSubVersion, checkOutState, addToRecent)
				               .ContinueWith(
							                info => CallMultipartUpload(envelopeId,
										                                info.Version,
										                                ifUnmodifiedSince,
										                                match,
										                                addToRecent,
										                                persistEmailMetadata,
										                                persistLastModified,
										                                setOfficial,
										                                userId,
										                                originalFileName,
										                                filePath,
										                                progressCallback, 
                                                                        checkoutRequired,
                                                                        cleanupFailedUploads,
                                                                        cleanupKey));

        /// <summary>
        /// Call multipart upload for the document as a newest version.
        /// </summary>
        /// <param name="checkoutRequired">Set to checkout if true, leave it unchanged if false</param>
        public OperationResult<TOutput> CallMultipartUpload<TOutput>(string envelopeId,
																	int versionNumber,
																	DateTime? ifUnmodifiedSince,
																	string match,
																	bool addToRecent,
																	bool persistEmailMetadata,
																	bool persistLastModified,
																	bool setOfficial,
																	string userId,
																	string originalFileName,
																	string filePath,
																	Action<object, UploadProgressChangedEventArgs> progressCallback,
																	IResponseConverter<TOutput, DocumentModel> converter,
                                                                    bool checkoutRequired,
                                                                    bool cleanupFailedUploads,
                                                                    string cleanupKey)
        {
            // This follows the same path as the non-generic overload, except that the caller's
            // converter decides the output type.
            return CallMultipartUploadInternal(envelopeId, 
                versionNumber,
                ifUnmodifiedSince,
                match,
                addToRecent,
                persistEmailMetadata,
                persistLastModified,
                setOfficial,
                userId,
                originalFileName,
                filePath,
                progressCallback,
                checkoutRequired, 
                cleanupFailedUploads, 
                cleanupKey)
                .ContinueWith(documentModel => converter.Convert(documentModel));
        }

        /// <summary>
        /// Call multipart upload for the document as a newest version. Creating the new version first before uploading.
        /// </summary>
        /// <param name="checkoutRequired">Set to checkout if true, leave it unchanged if false</param>
		public OperationResult<TOutput> CreateNewVersionAndCallMultipartUpload<TOutput>(string envelopeId,
																					int versionNumber,
																					DateTime? ifUnmodifiedSince,
																					string match,
																					string extension,
																					string description,
																					string versionName,
																					bool isSubVersion,
																					CheckOutState checkOutState,
																					bool addToRecent,
																					bool persistEmailMetadata,
																					bool persistLastModified,
																					bool setOfficial,
																					string userId,
																					string originalFileName,
																					string filePath,
																					Action<object, UploadProgressChangedEventArgs> progressCallback,
																					IResponseConverter<TOutput, DocumentModel> converter,
                                                                                    bool checkoutRequired,
                                                                                    bool cleanupFailedUploads,
                                                                                    string cleanupKey) =>
			zentaNorAdapter.CreateDocumentVersion(envelopeId, versionNumber, extension, description, versionName, false, isSubVersion, checkOutState, checkoutRequired,
													addToRecent)
				               .ContinueWith(
	                            info => CallMultipartUploadInternal(envelopeId,
                                                                    info.Version,
                                                                    ifUnmodifiedSince,
                                                                    match,
                                                                    addToRecent,
                                                                    persistEmailMetadata,
                                                                    persistLastModified,
                                                                    setOfficial,
                                                                    userId,
                                                                    originalFileName,
                                                                    filePath,
                                                                    progressCallback,
                                                                    checkoutRequired,
                                                                    cleanupFailedUploads,
                                                                    cleanupKey))
				               .ContinueWith(
                                documentModel => converter.Convert(documentModel));
        #endregion

		/// <summary>
		/// Shared by all four public methods. For the CreateNewVersion variants, versionNumber is
		/// the version returned by CreateDocumentVersion, not the caller's value. The generic
		/// CreateNewVersion passes checkoutRequired to CreateDocumentVersion and to this method.
		/// The non-generic one passes it only here.
		/// </summary>
		private OperationResult<DocumentModel> CallMultipartUploadInternal(string envelopeId,
																			int versionNumber,
																			DateTime? ifUnmodifiedSince,
																			string match,
																			bool addToRecent,
																			bool persistEmailMetadata,
																			bool persistLastModified,
																			bool setOfficial,
																			string userId,
																			string originalFileName,
																			string filePath,
																			Action<object, UploadProgressChangedEventArgs> progressCallback,
                                                                            bool checkoutRequired, 
                                                                            bool cleanupFailedUploads, 
                                                                            string cleanupKey)
		{
			// originalFileName becomes the provider's SourceId, so an empty original name fails
			// the constructor's guard before anything is sent. The size is read from filePath at
			// this point.
			var documentUploaderContentProvider = new DocumentUploaderFileContentProvider(filePath, originalFileName, fileHelper);

			// CheckoutRequired or None is the starting value, and the remaining flags are OR-ed
			// in. For example, checkoutRequired false with addToRecent and setOfficial true gives
			// AddToRecent | Official; all five true sets all five flags.
			var multipartUploadOptions = checkoutRequired ? MultipartUploadOptions.CheckoutRequired : MultipartUploadOptions.None;
			if (addToRecent)
			{
				multipartUploadOptions |= MultipartUploadOptions.AddToRecent;
			}
			if (persistEmailMetadata)
			{
				// persistEmailMetadata maps to PreserveEmail.
				multipartUploadOptions |= MultipartUploadOptions.PreserveEmail;
			}
			if (persistLastModified)
			{
				// persistLastModified maps to DoNotUpdateModInfo.
				multipartUploadOptions |= MultipartUploadOptions.DoNotUpdateModInfo;
			}
			if (setOfficial)
			{
				multipartUploadOptions |= MultipartUploadOptions.Official;
			}
            
			// TotalSize comes from the file at filePath, but Extension comes from
			// originalFileName, so a copy stored under another name still uploads with the
			// original extension. Action is the enum name Upload as a string.
			var uploadArguments = new InitiateMultipartUploadArguments
			{
				TotalSize = documentUploaderContentProvider.Length,
				Extension = fileHelper.GetFileExtension(originalFileName),
				Options = multipartUploadOptions,
				Action = MultipartUploadAction.Upload.ToString(),
				Match = match
			};

			// The uploader receives the trimmed envelope id and is disposed when this block exits,
			// after cleanup has already run on whichever path was taken.
			using (var multipartDocumentUploader = multipartDocumentUploaderFactory.CreateUploader(
														documentUploaderRestApiService,
														 documentUploaderContentProvider,
														 envelopeId.TrimEnvelopeId(),
														 versionNumber,
														 ifUnmodifiedSince,
														 userId,
														 uploadArguments,
                                                         cleanupKey))
			{
				// With a null callback no handler is attached; otherwise a lambda forwards each
				// progress event with its sender and arguments.
				if (progressCallback != null)
				{
					multipartDocumentUploader.UploadProgressChanged +=
						(sender, args) => progressCallback(sender, args);
				}

                try
                {
                    // Blocks the calling thread until the upload finishes and allows no
                    // cancellation. GetAwaiter().GetResult() rethrows the task's own exception
                    // rather than an AggregateException.
                    var result = multipartDocumentUploader.Upload(CancellationToken.None).GetAwaiter().GetResult();
                    // After a successful upload, cleanup always runs, whatever
                    // cleanupFailedUploads says.
                    documentUploaderCleanupService.Cleanup(cleanupKey);
                    return result;
                }
                catch
                {
                    // On failure, cleanup runs only when requested; otherwise whatever is kept
                    // under cleanupKey is left in place.
                    if (cleanupFailedUploads)
                    {
                        documentUploaderCleanupService.Cleanup(cleanupKey);
                    }

                    // A bare throw keeps the original exception and stack trace, so callers see
                    // the failure as an exception rather than as a returned result.
                    throw;
                }
				
			}
		}
	}
}
