/*
 * Lets an outside caller show a save-as-attachment dialog for a pair of compared documents, and
 * upload a file as an attachment to a document. Each public operation replaces its own stored
 * result object and then runs its work on a background task from the task factory helper. Checks
 * run in a fixed order, and the first failing check reports SaveOperationFail and stops. Every
 * outcome goes through one populate method per operation, which can raise an async event and
 * always fills the stored result that the matching Check method returns, so callers can either
 * subscribe or poll.
 */
namespace ZentaNor.Client.Extensibility
{
	using System;
	using System.Linq;
	using ZentaNor.Client.COM;
	using ZentaNor.Client.COM.Helpers;
	using ZentaNor.Client.COM.Interfaces;
	using ZentaNor.Client.COM.Models;
	using ZentaNor.Client.COM.States;
	using ZentaNor.Client.Common.Contracts;
	using ZentaNor.Client.Common.Contracts.Infrastructure;
	using ZentaNor.Client.Common.Contracts.Interfaces;
	using ZentaNor.Client.Common.Contracts.Models;
	using ZentaNor.Client.Common.Helpers;
	using ZentaNor.Client.Extensibility.Helpers;
	using ZentaNor.Client.Presentation.ViewModels;
	using ZentaNor.Client.Presentation.Views;
	using ZentaNor.IoC.Interfaces;
	using ZentaNor.Rest.Contracts.Enums.V2;

	public class SaveAttachmentDialogProxy : Common.Contracts.AutorizationContextBase, ISaveAttachmentDialogProxy
	{
		private readonly AsyncEventHelper asyncEventHelper;
		private readonly IMessageProvider messageProvider;
		private readonly IFileInfoHelper fileInfoHelper;
		private readonly IZentaNorAdapter documentsAdapter;
		private readonly INdFileExplorerAdapter fileExplorerAdapter;
		private readonly IInjectionContainer container;
		private readonly IExtensibilityDialogFactory dialogFactory;
		private string description;
		private ITaskFactoryHelper taskFactoryHelper;
		/// <summary>
		/// Replaced at the start of each ShowSaveAttachmentDialog call. The populate method reads
		/// this field when it runs, so it fills whichever result object the most recent call
		/// installed.
		/// </summary>
		private IAttachmentOperationResult saveAttachmentOperationResult;
		private IAttachmentOperationResult uploadAttachmentOperationResult;
		private IExceptionLogger exceptionLogger;
		private IEchoingServiceAdapter echoingServiceAdapter;

		public SaveAttachmentDialogProxy(
			IInjectionContainer container,
			AsyncEventHelper asyncEventHelper,
			IExtensibilityDialogFactory dialogFactory,
			ITaskFactoryHelper taskFactoryHelper,
			IZentaNorAdapter documentsAdapter,
			IEchoingServiceAdapter adapter,
			IExceptionLogger exceptionLogger,
			INdFileExplorerAdapter fileExplorerAdapter,
			IMessageProvider messageProvider,
			IFileInfoHelper fileInfoHelper,
			IOfflineModeManager offlineModeManager)
			: base(offlineModeManager)
		{
			this.exceptionLogger = exceptionLogger;
			this.container = container;
			this.dialogFactory = dialogFactory;
			this.taskFactoryHelper = taskFactoryHelper;
			this.documentsAdapter = documentsAdapter;
			this.asyncEventHelper = asyncEventHelper;
			this.echoingServiceAdapter = adapter;
			this.fileExplorerAdapter = fileExplorerAdapter;
			this.messageProvider = messageProvider;
			this.fileInfoHelper = fileInfoHelper;
		}

		public event SaveAttachmentDialogResultEventHandler SaveAttachmentDialogResultEvent;

		public event UploadAttachmentResultEventHandler UploadAttachmentResultEvent;

		/// <summary>
		/// Returns the live result object at once, before the background task may have filled it,
		/// so polling callers see an uninitialized result until the task finishes.
		/// </summary>
		public IAttachmentOperationResult CheckShowSaveAttachmentOperationResult()
		{
			return this.saveAttachmentOperationResult;
		}

		public IAttachmentOperationResult CheckUploadAttachmentOperationResult()
		{
			return this.uploadAttachmentOperationResult;
		}

		public void ShowSaveAttachmentDialog(
			string attachmentType,
			string originalFilePath,
			string revisedFilePath,
			string supportedExtensions,
			string initialFileName = null,
			string initialExtension = null,
			string initialDescription = null,
			string dialogTitle = null,
			string mainButtonCaption = null,
			IntPtr? parentWindowHandler = null,
			bool raiseEvent = true)
		{
			// Set before the task starts so that a Check call made right after this method returns
			// already gets this call's result object.
			this.saveAttachmentOperationResult = new AttachmentOperationResult();
			this.taskFactoryHelper.StartNew(
				() =>
				{
					// The lambda is passed to TryAuthenticate so that it can report its own
					// result. When it returns false, this method stops without reporting anything
					// further.
					if (!this.TryAuthenticate(
						operationResult => this.PopulateSaveAttachmentResult(operationResult, null, raiseEvent)))
					{
						return;
					}

					if (!this.fileInfoHelper.Exists(originalFilePath))
					{
						this.PopulateSaveAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					if (!this.fileInfoHelper.Exists(revisedFilePath))
					{
						this.PopulateSaveAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					// Both paths are looked up in the echoing service. At least one must be known
					// there; a path that is only a local file gets a stub below.
					var originDoc = this.echoingServiceAdapter.ReadByLocalFileName(originalFilePath);
					var revisedDoc = this.echoingServiceAdapter.ReadByLocalFileName(revisedFilePath);
					if (originDoc == null && revisedDoc == null)
					{
						this.PopulateSaveAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					if (String.IsNullOrEmpty(attachmentType))
					{
						this.PopulateSaveAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					// Example: if the original is known but the revised path is a plain local
					// file, revisedDoc becomes a stub with only LocalFileName set. Its Id and
					// VersionLabel then flow into the compare data as unset values.
					if (originDoc == null)
					{
						originDoc = new DocumentEchoInfo
						{
							LocalFileName = originalFilePath
						};
					}

					if (revisedDoc == null)
					{
						revisedDoc = new DocumentEchoInfo
						{
							LocalFileName = revisedFilePath
						};
					}

					// Only non-empty values are cropped, so null or empty names and descriptions
					// reach the view model unchanged.
					if (!String.IsNullOrEmpty(initialFileName))
					{
						initialFileName = FileNameNormalization.CropIfExceedMaximumLengthWithoutCropMarker(initialFileName);
					}

					if (!String.IsNullOrEmpty(initialDescription))
					{
						initialDescription = FileNameNormalization.CropIfExceedMaximumLengthWithoutCropMarker(initialDescription);
					}

					// Both documents are non-null by this point, so both halves of the compare
					// data are filled.
					var compareDocInfo = this.PopulateCompareDocumentData(originDoc, revisedDoc);

					var filterItems = SaveOperationHelper.ParseExtensionsString(supportedExtensions);

					var vm = this.container.Resolve<SaveAsAttachmentViewModel>();
					// An empty filter list from an unparsable or empty extension string leaves the
					// dialog with nothing to offer, so the call fails before any window opens.
					if (!filterItems.Any())
					{
						this.PopulateSaveAttachmentResult(ExtensibilityResult.SaveOperationFail, null, raiseEvent);
						return;
					}

					// Strips one leading dot: ".docx" becomes "docx", "docx" stays as it is,
					// "..docx" becomes ".docx", and null stays null.
					initialExtension = initialExtension != null && initialExtension.StartsWith(".") ? initialExtension.Substring(1) : initialExtension;

					vm.InitialExtension = initialExtension;
					// InitialExtension is set before Initialize, presumably so that initialization
					// can preselect the matching filter.
					vm.Initialize(filterItems, compareDocInfo, true);

					vm.AttachmentName = initialFileName;

					vm.Description = initialDescription;

					vm.Title = String.IsNullOrEmpty(dialogTitle)
						? Presentation.Properties.Resources.SaveAsAttachmentDialogTitle
						: dialogTitle;

					vm.MainButtonCaption = String.IsNullOrEmpty(mainButtonCaption)
						? Presentation.Properties.Resources.SaveCaption
						: mainButtonCaption;

					// ShowDialog returns a nullable bool, and only true counts as a save. Both
					// false and null are reported as Cancel.
					var dialogResult = this.dialogFactory.ShowDialog<SaveAsAttachmentWindow>(parentWindowHandler, vm);

					if (dialogResult == true)
					{
						// The returned info holds the user's choices: the selected document's
						// identifier and the chosen filter's extension. It does not hold the file
						// paths passed in.
						var attachmentInfo = new SaveAttachmentInfo
						{
							AttachmentType = attachmentType,
							Description = vm.Description,
							DocumentId = vm.SelectedItem.Identifier,
							Name = vm.AttachmentName,
							Extension = vm.SelectedExtension.Extension
						};

						this.description = vm.Description;
						this.PopulateSaveAttachmentResult(ExtensibilityResult.Success, attachmentInfo, raiseEvent);
					}
					else
					{
						this.PopulateSaveAttachmentResult(ExtensibilityResult.Cancel, null, raiseEvent);
					}
				},
				e =>
				{
					// Any exception from the task body ends here. It is logged and reported as a
					// save failure with no attachment info.
					this.exceptionLogger.Log(e);
					this.PopulateSaveAttachmentResult(ExtensibilityResult.SaveOperationFail, null, raiseEvent);
				});
		}

		public void UploadAttachment(
			ISaveAttachmentInfo attachmentInfo,
			string attachmentFilePath,
			bool raiseEvent = true)
		{
			// Reset before the task starts, as in ShowSaveAttachmentDialog, so
			// CheckUploadAttachmentOperationResult sees this call's result object.
			this.uploadAttachmentOperationResult = new AttachmentOperationResult();

			this.taskFactoryHelper.StartNew(
				() =>
				{
					if (!this.TryAuthenticate(
						operationResult => this.PopulateUploadAttachmentResult(operationResult, null, raiseEvent)))
					{
						return;
					}

					if (!this.fileInfoHelper.Exists(attachmentFilePath))
					{
						this.PopulateUploadAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					// Only a null operation result fails here. A non-null result whose Result is
					// null still goes on, and a null document id is passed to the registration
					// below.
					var documentInfoOperationResult = this.fileExplorerAdapter.GetDocumentInfo(attachmentInfo.DocumentId, optionalAttributes: OptionalAttributesHolder.ExtensibilityProviderGetDocumentInfoByImport);
					if (documentInfoOperationResult == null)
					{
						this.PopulateUploadAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					if (String.IsNullOrEmpty(attachmentInfo.AttachmentType))
					{
						this.PopulateUploadAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					var fileExtension = FileNameNormalization.GetFileExtensionWithoutDot(attachmentFilePath);

					// The caller's attachmentInfo is changed in place. Its extension loses one
					// leading dot here, and its name and description are cropped below.
					attachmentInfo.Extension = attachmentInfo.Extension.StartsWith(".") ? attachmentInfo.Extension.Substring(1) : attachmentInfo.Extension;

					// Example: an Extension of ".PDF" becomes "PDF", which matches a file named
					// "report.pdf" because the comparison ignores case. "PDF" against
					// "report.docx" fails.
					if (!String.Equals(attachmentInfo.Extension, fileExtension, StringComparison.OrdinalIgnoreCase))
					{
						this.PopulateUploadAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}


					attachmentInfo.Name = FileNameNormalization.CropIfExceedMaximumLengthWithoutCropMarker(attachmentInfo.Name);
					attachmentInfo.Description = FileNameNormalization.CropIfExceedMaximumLengthWithoutCropMarker(attachmentInfo.Description);

					// Registers a new attachment record whose LocalFileName is the target of the
					// copy below. It starts in the LinkedToAnotherApplication state.
					var documentAttachmentEchoInfo = this.echoingServiceAdapter.RegisterUniqueDocumentAttachment(
						documentInfoOperationResult.Result?.Id,
						attachmentInfo.Name,
						attachmentInfo.Extension,
						attachmentInfo.Description,
						attachmentInfo.AttachmentType,
						null,
						EchoingFileState.LinkedToAnotherApplication);

					try
					{
						// IORetry repeats the copy on I/O failures. If the copy still fails, the
						// registered record is deleted so that no entry points at a missing file,
						// and the user sees an error message.
						this.fileInfoHelper.IORetry(() =>
						{
							System.IO.File.Copy(attachmentFilePath, documentAttachmentEchoInfo.LocalFileName);
						});
					}
					catch (Exception e)
					{
						this.exceptionLogger.Log(e);
						this.echoingServiceAdapter.DeleteDocumentAttachment(documentAttachmentEchoInfo.LocalFileName);
						this.messageProvider.ShowError(Presentation.Properties.Resources.SaveAttachmentErrorMessage);
						this.PopulateUploadAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					try
					{
						// Order matters here. The copied file is soft-locked, its last-used date
						// is pushed one day (864,000,000,000 ticks) past the registered value, and
						// it is made read-only before the upload starts.
						this.echoingServiceAdapter.UpdateAttachmentState(
							documentAttachmentEchoInfo.LocalFileName,
							EchoingFileState.SoftLocked);
						this.echoingServiceAdapter.UpdateAttachmentLastUsedDate(
							documentAttachmentEchoInfo.LocalFileName,
							documentAttachmentEchoInfo.LaseUsedUtcTicks + TimeSpan.FromDays(1).Ticks);
						this.fileInfoHelper.SetReadOnlyAttribute(documentAttachmentEchoInfo.LocalFileName);
						this.echoingServiceAdapter.UploadDocumentAttachment(documentAttachmentEchoInfo);
					}
					catch (Exception e)
					{
						this.exceptionLogger.Log(e);
						this.PopulateUploadAttachmentResult(
							ExtensibilityResult.SaveOperationFail,
							null,
							raiseEvent);
						return;
					}

					// Reports the normalized attachmentInfo, the same object the caller passed in,
					// after its extension, name and description were adjusted.
					this.PopulateUploadAttachmentResult(ExtensibilityResult.Success, attachmentInfo, raiseEvent);
				},
				e =>
				{
					this.exceptionLogger.Log(e);
					this.PopulateUploadAttachmentResult(
						ExtensibilityResult.SaveOperationFail,
						null,
						raiseEvent);
				});
		}

		/// <summary>
		/// Traces and raises the event only when raiseEvent is true. The guard lambda rechecks for
		/// subscribers when the async raise runs. The stored result is filled in either case.
		/// </summary>
		private void PopulateSaveAttachmentResult(
			ExtensibilityResult result,
			ISaveAttachmentInfo attachmentInfo = null,
			bool raiseEvent = true)
		{
			if (raiseEvent)
			{
				var eventArg = new AttachmentOperationResultEventArg(result, attachmentInfo);
				TraceHelper.TraceEvent(this.SaveAttachmentDialogResultEvent, typeof(AttachmentOperationResultEventArg), eventArg);

				this.asyncEventHelper.RaiseAsyncEvent(
					() => this.SaveAttachmentDialogResultEvent != null,
					() =>
					{
						this.SaveAttachmentDialogResultEvent(this, eventArg);
					});
			}

			this.saveAttachmentOperationResult.NullCheck(i =>
			{
				i.InitializeResult(result, attachmentInfo);
			});
		}

		private void PopulateUploadAttachmentResult(
			ExtensibilityResult result,
			ISaveAttachmentInfo attachmentInfo = null,
			bool raiseEvent = true)
		{
			if (raiseEvent)
			{
				var eventArg = new AttachmentOperationResultEventArg(result, attachmentInfo);
				TraceHelper.TraceEvent(this.UploadAttachmentResultEvent, typeof(AttachmentOperationResultEventArg), eventArg);
				this.asyncEventHelper.RaiseAsyncEvent(
					() => this.UploadAttachmentResultEvent != null,
					() => this.UploadAttachmentResultEvent(this, eventArg));
			}

			this.uploadAttachmentOperationResult.NullCheck(i =>
			{
				i.InitializeResult(result, attachmentInfo);
			});
		}

		/// <summary>
		/// Copies the id, local file name and version label for each non-null side and leaves the
		/// other side unset.
		/// </summary>
		private CompareDocumentsData PopulateCompareDocumentData(
			DocumentEchoInfo originInfo,
			DocumentEchoInfo revisdInfo)
		{
			var compareDocInfo = new CompareDocumentsData();
			if (originInfo != null)
			{
				compareDocInfo.OriginalDocumentId = originInfo.Id;
				compareDocInfo.OriginalDocumentLocalFileName = originInfo.LocalFileName;
				compareDocInfo.OriginalDocumentVersionLabel = originInfo.VersionLabel;
			}

			if (revisdInfo != null)
			{
				compareDocInfo.RevisedDocumentId = revisdInfo.Id;
				compareDocInfo.RevisedDocumentLocalFileName = revisdInfo.LocalFileName;
				compareDocInfo.RevisedDocumentVersionLabel = revisdInfo.VersionLabel;
			}

			return compareDocInfo;
		}

		/// <summary>
		/// An explicit interface implementation, so the authorization context can be set only
		/// through ISaveAttachmentDialogProxy, and it is forwarded to the base class.
		/// </summary>
		void ISaveAttachmentDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
		{
			base.SetAuthorizationContext(context);
		}
	}
}
