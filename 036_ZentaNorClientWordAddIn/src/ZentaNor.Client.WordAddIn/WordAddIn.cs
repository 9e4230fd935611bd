/*
 * Adds Word-specific document comparison and lets the user save a compared result back to storage
 * as a read-only attachment. The compare dialog gets its callbacks from ShowCompareDialog.
 * DownloadDocument queues files on a shared download worker and returns an observable for the
 * result, and CompareTwoDocuments opens both files and runs Word's own comparison using options
 * read from the registry. If the dialog closes while a download is still running, the file's key
 * goes into a shared set. The worker subscription set up in the constructor then closes that file
 * once it arrives. Saving an attachment goes ShowSaveAsAttachmentDialog, then
 * SaveDocumentAsAttachment, then SaveReadOnlyAttachment and OpenAttachment, and only then is the
 * file uploaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Client.WordAddIn.Properties;
using ZentaNor.IoC.Interfaces;
using tom = Microsoft.Office.Interop.Word;
using ConcurrentCollections;
using OfficeVersions = ZentaNor.Client.Common.Contracts.Enums.OfficeVersions;

namespace ZentaNor.Client.WordAddIn
{
	public class WordAddIn : DocumentApplicationAddInBase
	{
		/// <summary>
		/// Passed to the download worker's Start on Office startup, so at most this many comparison
		/// downloads run at once.
		/// </summary>
		private const int MaxConcurrentDownloads = 2;
		protected override AddInApplicationType AddInApplicationType => AddInApplicationType.Word;
		/// <summary>
		/// Stays null until the background task started in the constructor has asked the adapter
		/// for the value.
		/// </summary>
		public bool? ShowCompareDocuments { get; private set; }

		/// <summary>
		/// Key for one version of one storage item, used to match download results against
		/// documents waiting to be closed. Two keys are equal when both Id and Version match. The
		/// hash comes from the concatenated text, so Id "abc" with Version 3 hashes "abc3".
		/// </summary>
		private class DocVersionIdentifier
		{
			public DocVersionIdentifier(int version, string id)
			{
				Version = version;
				Id = id;
			}

			public int Version { get; }

			public string Id { get; }

			public override bool Equals(object obj)
			{
				var sameObj = obj as DocVersionIdentifier;

				if (sameObj == null)
				{
					return false;
				}

				return sameObj.Id == Id && sameObj.Version == Version;
			}

			public override int GetHashCode()
			{
				return (Id + Version).GetHashCode();
			}
		}

		private const string NdComparisonTypeName = "ndComparison";
		private const string NdGroupCompare = "NdGroupCompare";
		private const string NdCompareButton = "NdCompareButton";
		private const string NdSaveDocumentAsAttachment = "NdSaveDocumentAsAttachment";
		private const string LoadingLabel = "LoadingLabel";

		/// <summary>
		/// Holds downloads whose documents must be closed as soon as they finish, because the
		/// compare dialog was cancelled while they were loading. The worker runs concurrently with
		/// the UI, so the set is a concurrent one.
		/// </summary>
		private readonly ConcurrentHashSet<DocVersionIdentifier> downloadingDocumentsThatShouldBeClosed;

		private readonly IEchoingServiceAdapter adapter;
		private readonly DownloadWorker<DownloadDocumentRequest, DownloadDocumentResult> downloadWorker;
		private readonly IMarshalWrapper marshalWrapper;
		private readonly IRegistryAdapter registryAdapter;
		private readonly IFileInfoHelper fileInfoHelper;
		private readonly ITaskFactoryHelper taskFactoryHelper;

		/// <summary>
		/// Matched as case-insensitive suffixes of the file name.
		/// </summary>
		private readonly List<string> supportedStampingExtension =
			new List<string> {".doc", ".docx", ".docm", ".dotx", ".dot", ".dotm"};

		public WordAddIn(IOfficeApplication officeApplication,
			IEchoingServiceAdapter adapter,
			IExceptionLogger exceptionLogger,
			IMessageProvider messageProvider,
			IDialogFactory dialogFactory,
			INotificationAdapter notificationAdapter,
			IOfflineModeManager offlineModeManager,
			IEventStream globalEvents,
			CommandExecutorHelper commandExecutorHelper,
			INdFileExplorerAdapter ndAdapter,
			IProcessesHelper processHelper,
			IInternetConnectionAdapter internetConnectionAdapter,
			DownloadWorker<DownloadDocumentRequest, DownloadDocumentResult> downloadWorker,
			IMarshalWrapper marshalWrapper,
			IRegistryAdapter registryAdapter,
			IFileInfoHelper fileInfoHelper,
			ITaskFactoryHelper taskFactoryHelper,
			IInjectionContainer injectionContainerWrapper,
			IPredefinedSaveOptionsHelper predefinedAttributesHelper,
			IEnvironmentHelper environmentHelperProxy,
			IDlpRuleChecker dlpRuleChecker,
			ISplunkEventsPublisher splunkEventsPublisher,
			ViewModelFactory viewModelFactory,
			IPromptIfEmptyHelper promptIfEmptyHelper,
			IDocumentSaveProcessesManager documentSaveProcessesManager,
			IFileNameValidator fileNameValidator,
			IUnsavedChangesEventsHelper unsavedChangesEventsHelper,
			IPlatformConnectionStateProvider platformConnectionStateProvider,
			IAddInSettings addInSettings,
			IOfficeAppSettings officeAppSettings,
			ILocalFoldersAccessSettings localFoldersAccessSettings
		) : base(officeApplication, adapter,
			exceptionLogger, messageProvider, dialogFactory,
			notificationAdapter, offlineModeManager,
			globalEvents, commandExecutorHelper, ndAdapter,
			processHelper, internetConnectionAdapter,
			injectionContainerWrapper, predefinedAttributesHelper, taskFactoryHelper,
			environmentHelperProxy, splunkEventsPublisher,
			dlpRuleChecker, viewModelFactory, promptIfEmptyHelper, documentSaveProcessesManager,
			fileNameValidator, unsavedChangesEventsHelper, platformConnectionStateProvider, addInSettings, officeAppSettings, localFoldersAccessSettings)
		{
			this.adapter = adapter;
			this.downloadWorker = downloadWorker;
			this.marshalWrapper = marshalWrapper;
			this.registryAdapter = registryAdapter;
			this.fileInfoHelper = fileInfoHelper;
			this.taskFactoryHelper = taskFactoryHelper;

			// The worker only runs between Word startup and shutdown, so requests queued outside
			// that window are not processed.
			officeApplication.Startup += (sender, args) => { downloadWorker.Start(MaxConcurrentDownloads); };
			officeApplication.Shutdown += (sender, args) => { downloadWorker.Stop(); };

			this.downloadingDocumentsThatShouldBeClosed = new ConcurrentHashSet<DocVersionIdentifier>();

			// A missing version is keyed as 0. The document is closed only if it was actually
			// downloaded, was not already open, and is still marked for closing. The mark is
			// removed first, so each marked download is closed once.
			downloadWorker.SubscribeSafe(res =>
			{
				var docVersionIdentifier = new DocVersionIdentifier(res.Version ?? 0, res.Identifier);

				if (res.IsAlreadyOpened || !res.IsDownloaded ||
					!downloadingDocumentsThatShouldBeClosed.Contains(docVersionIdentifier))
				{
					return;
				}
				downloadingDocumentsThatShouldBeClosed.TryRemove(docVersionIdentifier);
				Adapter.ProcessDocumentClosure(res.LocalFileName, false);
			}, exceptionLogger);

			// The flag is fetched off the UI thread. The ribbon controls are then invalidated so
			// they re-read it once it is known.
			taskFactoryHelper.StartNew(() =>
			{
				ShowCompareDocuments = Adapter.GetShowCompareDocuments();
				globalEvents.Push(new InvalidateControlMessage(NdGroupCompare, NdCompareButton, NdSaveDocumentAsAttachment, LoadingLabel));
			});
		}

		protected override bool IsSupportedStampingExtension(string fileName)
		{
			// For example "Report.DOCX" matches ".docx", while "Report.docx.pdf" matches nothing.
			return supportedStampingExtension.Any(x => fileName.EndsWith(x, StringComparison.OrdinalIgnoreCase));
		}

		public void ShowCompareDialog()
		{
			// A fresh view model is resolved for each dialog. Word's default documents folder is
			// used as the starting folder for local file selection.
			var viewModel = InjectionContainerWrapper.Resolve<CompareDocumentsViewModel>();
			var defaultDocumentLocalFolderPath =
				Globals.ThisAddIn.Application.Options[WdDefaultFilePath.wdDocumentsPath];

			// The supported types are comma-separated. The extended extensions are
			// semicolon-separated and have their dots stripped, so ".pdf; .rtf" becomes "pdf" and
			// "rtf". The final flag is false only on Office 2010.
			viewModel.InitializeViewModel(
				Globals.ThisAddIn.SupportedFileTypesForComparison.Split(','),
				// remove all dots for dialog view
				adapter.GetCompareDialogExtendedExtensions().Split(';').Select(i => i.Replace(".", string.Empty).Trim()),
				HandleOpenDialogResult,
				(doc1, doc2) => CompareTwoDocuments(doc1, doc2, viewModel),
				DownloadDocument,
				defaultDocumentLocalFolderPath,
				GetCurrentDocPath(),
				Globals.ThisAddIn.OfficeVersion != OfficeVersions.Office2010);

			// The dialog is modal. A null result counts as false in the check below.
			var result = DialogFactory.ShowDialog<CompareDocumentsWindow>(viewModel);

			// The closing is canceled because one of the documents has not been downloaded yet.
			if (!result.GetValueOrDefault() && viewModel.IsLoading)
			{
				// Both documents are checked because either one may still be downloading when the
				// dialog closes.
				HandleDocumentHasNotBeenClosed(viewModel.OriginalDocument);
				HandleDocumentHasNotBeenClosed(viewModel.RevisedDocument);
			}
		}

		public void SaveDocumentAsAttachment(string documentId, string attachmentName, DocumentTypeFilterItem attachmenType, string description)
		{
			var comObjectsToRelease = new List<object>();

			try
			{
				// With no active document nothing is saved or uploaded.
				var document = Globals.ThisAddIn.GetActiveDocument();

				if (document == null)
				{
					return;
				}

				// A null result means saving failed, and the error has already been logged and
				// shown.
				var documentAttachmentEchoInfo = SaveReadOnlyAttachment(document, documentId, attachmentName.Trim(), attachmenType, description);

				if (documentAttachmentEchoInfo == null)
				{
					return;
				}

				// This closes the source document and opens the saved attachment. It returns false
				// when the attachment could not be opened in Word.
				var result = OpenAttachment(document, documentAttachmentEchoInfo, attachmenType);

				// Upload the attachment. Also 
				// if the attachment is exported via "export" and opened in IE, 
				// the upload process will unschedule the attachment upload.
				adapter.UploadDocumentAttachment(documentAttachmentEchoInfo);

				// if the attachment won't be opened - it should be closed additionally
				if (!result)
				{
					// Only attachments that did not get opened are force-closed here.
					adapter.ForceCloseAttachment(documentAttachmentEchoInfo.LocalFileName);
				}
			}
			finally
			{
				// Runs on every exit path, including the early returns above.
				marshalWrapper.ReleaseComObjects(comObjectsToRelease);
			}
		}

		public void ShowSaveAsAttachmentDialog(CompareDocumentsData compareData)
		{
			var viewModel = InjectionContainerWrapper.Resolve<SaveAsAttachmentViewModel>();
			// The compare data ties the attachment to the documents the comparison came from.
			viewModel.Initialize(Globals.ThisAddIn.SupportedFileTypesForSave, compareData);

			var result = DialogFactory.ShowDialog<SaveAsAttachmentWindow>(viewModel);
			if (result.GetValueOrDefault())
			{
				// Only a confirmed dialog saves. The selected item's Id is the document the
				// attachment belongs to.
				SaveDocumentAsAttachment(viewModel.SelectedItem.Id, viewModel.AttachmentName, viewModel.SelectedExtension, viewModel.Description);
			}
		}

		/// <summary>
		/// Returns the full name of the active document only if it has been saved somewhere
		/// (non-empty Path). A new unsaved document, or having no documents open, gives an empty
		/// string.
		/// </summary>
		private string GetCurrentDocPath()
		{
			var comObjectsToRelease = new List<object>();
			try
			{
				var documents = Globals.ThisAddIn.Application.Documents;
				comObjectsToRelease.Add(documents);

				Document doc = null;

				// ActiveDocument is read only when at least one document is open, because Word
				// raises an error for it otherwise.
				if (Globals.ThisAddIn.Application.Documents.Count >= 1)
				{
					doc = Globals.ThisAddIn.Application.ActiveDocument;
				}

				if (doc != null)
				{
					comObjectsToRelease.Add(doc);
					if (!string.IsNullOrEmpty(doc.Path))
					{
						return doc.FullName;
					}
				}

				return string.Empty;
			}
			finally
			{
				marshalWrapper.ReleaseComObjects(comObjectsToRelease);
			}

		}

		private void HandleDocumentHasNotBeenClosed(IDocumentToCompareViewModel document)
		{
			// Local files and documents that can be closed right away need no follow-up. Any other
			// document is marked, so the worker subscription closes it once its download finishes.
			if (!document.IsLocalDocument() && !document.CloseDocumentIfNeeded())
			{
				var ndInfo = document.GetNdDocInfo();
				downloadingDocumentsThatShouldBeClosed.Add(new DocVersionIdentifier(ndInfo.VersionNumber,
					ndInfo.StorageItem.Identifier));
			}
		}

		private IObservable<DownloadDocumentForComparisonResult> DownloadDocument(StorageItemVersionInfo docInfo)
		{
			// The request is tagged with the compare dialog as its origin.
			var request = new DownloadDocumentRequest(docInfo,
				ObtainProcessInitializedPlace.WordCompareDialog);

			// If an equal request is already in the worker, it is not queued twice. Its
			// pending-close mark is removed instead, because the dialog needs that document again
			// and it must not be closed when it arrives.
			if (downloadWorker.SingleOrDefault(request) == null)
			{
				downloadWorker.Enqueue(request);
			}
			else
			{
				downloadingDocumentsThatShouldBeClosed.TryRemove(new DocVersionIdentifier(docInfo.VersionNumber, docInfo.StorageItem.Identifier));
			}

			// Completes after the first result for this exact identifier and version, and maps it
			// to the shape the dialog expects.
			return downloadWorker
				.Where(res => res.Identifier == docInfo.StorageItem.Identifier
					&& res.Version == docInfo.VersionNumber)
					.Take(1)
				.Select(res => new DownloadDocumentForComparisonResult
				{
					LocalFileName = res.LocalFileName,
					IsDownloadedSuccessfully = res.IsDownloaded,
					IsAlreadyOpened = res.IsAlreadyOpened
				});
		}

		private void CompareTwoDocuments(string originalDocPath, string revisedDocumentPath, CompareDocumentsViewModel viewModel)
		{
			Guard.ArgumentNotNullOrEmpty(originalDocPath, nameof(originalDocPath));
			Guard.ArgumentNotNullOrEmpty(revisedDocumentPath, nameof(revisedDocumentPath));

			// The comparison is ordinal, so the same file given with different letter case is not
			// caught here.
			if (originalDocPath == revisedDocumentPath)
			{
				throw new InvalidOperationException("Word 2016 will crash if call comparison method for same documents");
			}

			Document originalDocument = null;
			Document revisedDocument = null;
			Document comparedDocument = null;

			var application = Globals.ThisAddIn.Application;
			var documents = application.Documents;

			var isOriginalDocumentOpened = false;
			var isRevisedDocumentOpened = false;

			try
			{
				// The out flags are true for documents that were already open. Those stay open
				// afterwards, while documents opened here are closed in the finally block.
				originalDocument = ObtainDocumentFromCollectionByFileNameOrOpenNew(documents, originalDocPath, out isOriginalDocumentOpened);
				revisedDocument = ObtainDocumentFromCollectionByFileNameOrOpenNew(documents, revisedDocumentPath, out isRevisedDocumentOpened);

				// The storage info is read before the dialog is closed on the next line.
				var originalDocInfo = viewModel.OriginalDocument.GetNdDocInfo();
				var revisedDocInfo = viewModel.RevisedDocument.GetNdDocInfo();

				// The dialog closes before the comparison runs, so it does not stay on screen
				// during the compare.
				viewModel.CloseDialogCommand.Execute(true);

				// Both documents stay in NotTrackingDocuments only for the duration of the
				// comparison and are removed in the finally block.
				Globals.ThisAddIn.NotTrackingDocuments.Add(originalDocument);
				Globals.ThisAddIn.NotTrackingDocuments.Add(revisedDocument);

				var settings = ObtainComparisonSettingsFromRegistry();
				try
				{
					// Word's parameters say what to compare, while the settings say what to
					// ignore, so each flag is negated. The result always goes into a new document.
					comparedDocument = application.CompareDocuments(originalDocument, revisedDocument,
						WdCompareDestination.wdCompareDestinationNew,
						settings.CompareChangeLevel,
						!settings.CompareIgnoreFormatting,
						!settings.CompareIgnoreCase,
						!settings.CompareIgnoreWhiteSpace,
						!settings.CompareIgnoreTables,
						!settings.CompareIgnoreHeaders,
						!settings.CompareIgnoreNotes,
						!settings.CompareIgnoreTextboxes,
						!settings.CompareIgnoreFields,
						!settings.CompareIgnoreComments,
						!settings.CompareIgnoreMoves);

					// Only comparisons with at least one stored document are registered. Comparing
					// two purely local files records nothing.
					if (!string.IsNullOrWhiteSpace(originalDocInfo?.StorageItem.Id) || !string.IsNullOrWhiteSpace(revisedDocInfo?.StorageItem.Id))
					{
						Globals.ThisAddIn.RegisterNewComparedDocument(comparedDocument.FullName, new CompareDocumentsData
						{
							OriginalDocumentId = originalDocInfo?.StorageItem.Id,
							OriginalDocumentVersionLabel = originalDocInfo?.VersionLabel,
							OriginalDocumentLocalFileName = viewModel.OriginalDocument.GetFilePathForLocalDocument(),
							RevisedDocumentId = revisedDocInfo?.StorageItem.Id,
							RevisedDocumentVersionLabel = revisedDocInfo?.VersionLabel,
							RevisedDocumentLocalFileName = viewModel.RevisedDocument.GetFilePathForLocalDocument()
						});
					}
				}
				catch (Exception exc)
				{
					// Comparison failures are logged and not rethrown. The cleanup below still
					// runs.
					ExceptionLogger.Handle(exc);
				}
			}
			finally
			{
				// This closes the original document only if this method opened it, so a document
				// the user already had open is left alone.
				if (!isOriginalDocumentOpened)
				{
					try
					{
						originalDocument?.Close();
					}
					catch (Exception exc)
					{
						ExceptionLogger.Handle(exc);
					}
				}

				// The same rule applies to the revised document.
				if (!isRevisedDocumentOpened)
				{
					try
					{
						revisedDocument?.Close();
					}
					catch (Exception exc)
					{
						ExceptionLogger.Handle(exc);
					}
				}

				// to force an event to close PendingDownload-document into CompareDialog.
				Globals.ThisAddIn.NotTrackingDocuments.Remove(originalDocument);
				Globals.ThisAddIn.NotTrackingDocuments.Remove(revisedDocument);

				// Each COM reference taken in this method is released, including the Documents
				// collection and the compared result.
				marshalWrapper.ReleaseComObject(originalDocument);
				marshalWrapper.ReleaseComObject(revisedDocument);
				marshalWrapper.ReleaseComObject(comparedDocument);
				marshalWrapper.ReleaseComObject(documents);
			}
		}

		private Document ObtainDocumentFromCollectionByFileNameOrOpenNew(Documents documentsCollection, string docPath, out bool isAlreadyOpened)
		{
			// The first lookup is an exact, case-sensitive match on FullName. If nothing matches,
			// the file is opened read-only and hidden, without adding it to the recent files list.
			// The collection is then searched again case-insensitively, and the object returned by
			// Open is used if that search finds nothing.
			var document = documentsCollection.OfType<Document>().FirstOrDefault(doc => doc.FullName == docPath);

			if (document == null)
			{
				var openedDoc = documentsCollection.Open(docPath, ReadOnly: true, AddToRecentFiles: false, Visible: false);
				document = documentsCollection.OfType<Document>().FirstOrDefault(doc => string.Equals(doc.FullName, docPath, StringComparison.OrdinalIgnoreCase)) ?? openedDoc;

				isAlreadyOpened = false;
			}
			else
			{
				isAlreadyOpened = true;
			}

			return document;
		}

		private ComparisonSettings ObtainComparisonSettingsFromRegistry()
		{
			// Each property is read from the registry value named after it. A missing value leaves
			// the flag false.
			var settings = new ComparisonSettings();
			settings.CompareIgnoreCase =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreCase);
			settings.CompareIgnoreComments =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreComments);
			settings.CompareIgnoreFields =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreFields);
			settings.CompareIgnoreFormatting =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreFormatting);
			settings.CompareIgnoreHeaders =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreHeaders);
			settings.CompareIgnoreMoves =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreMoves);
			settings.CompareIgnoreNotes =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreNotes);
			settings.CompareIgnoreTables =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreTables);
			settings.CompareIgnoreTextboxes =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreTextboxes);
			settings.CompareIgnoreWhiteSpace =
				GetRegCompareSettingsValue<bool>(() => settings.CompareIgnoreWhiteSpace);
			// The change level is read as a yes/no value. A stored 1 selects character-level
			// comparison, and anything else, including a missing value, selects word-level.
			var result =
				GetRegCompareSettingsValue<WdGranularity>(() => settings.CompareChangeLevel);
			settings.CompareChangeLevel = result
				? WdGranularity.wdGranularityCharLevel
				: WdGranularity.wdGranularityWordLevel;

			return settings;
		}

		private bool GetRegCompareSettingsValue<T>(Expression<Func<T>> propertyLambda)
		{
			// For Office 2016 and the CompareIgnoreCase property, this reads the value named
			// CompareIgnoreCase under Software\Microsoft\Office\16.0\Word\Options in the current
			// user's hive. A missing value becomes 0, and only exactly 1 counts as true.
			var officeVersionString = GetOfficeVersionNumber(Globals.ThisAddIn.OfficeVersion);

			return registryAdapter.GetValue<int?>(RegistryHive.CurrentUser,
				$@"Software\Microsoft\Office\{officeVersionString}\Word\Options",
				GetPropertyName(propertyLambda), false).GetValueOrDefault() == 1;
		}

		private string GetPropertyName<T>(Expression<Func<T>> propertyLambda)
		{
			// The lambda body must be a plain member access such as () =>
			// settings.CompareIgnoreCase, otherwise me is null and the next line fails.
			var me = propertyLambda.Body as MemberExpression;
			var member = me.Member;

			return member.Name;
		}

		private string GetOfficeVersionNumber(OfficeVersions version)
		{
			// Only these three versions map to a registry key version. Any other version throws,
			// which also makes reading the comparison settings fail.
			switch (version)
			{
				case OfficeVersions.Office2010:
					return "14.0";
				case OfficeVersions.Office2013:
					return "15.0";
				case OfficeVersions.Office2016:
					return "16.0";
			}
			throw new ArgumentException();
		}

		private bool OpenAttachment(IOfficeDocument document,
			DocumentAttachmentEchoInfo documentAttachmentEchoInfo, DocumentTypeFilterItem attachmenType)
		{
			// The source document is closed first. The saved file is then marked read-only before
			// it is opened.
			document.Close();

			fileInfoHelper.SetReadOnlyAttribute(documentAttachmentEchoInfo.LocalFileName);

			// An exported attachment is handed to the program registered for its file type instead
			// of being opened in Word. That counts as opened.
			if (attachmenType.IsExport)
			{
				System.Diagnostics.Process.Start(documentAttachmentEchoInfo.LocalFileName);
				return true;
			}

			var newDocument = Globals.ThisAddIn.Open(documentAttachmentEchoInfo.LocalFileName, true) as WordDocument;
			if (newDocument != null)
			{
				// The window title uses the attachment name plus its extension, for example
				// "Diff.docx".
				newDocument.SetTitle($"{documentAttachmentEchoInfo.Name}.{documentAttachmentEchoInfo.Extension}");
				return true;
			}

			return false;
		}

		private DocumentAttachmentEchoInfo SaveReadOnlyAttachment(IOfficeDocument document, string documentId, string attachmentName,
			DocumentTypeFilterItem attachmenType, string description)
		{
			// The attachment is registered under the comparison type with an upload-in-progress
			// state before the file is written, which gives the save a local path to write to.
			var documentAttachmentEchoInfo = adapter.RegisterUniqueDocumentAttachment(documentId,
				attachmentName, attachmenType.Extension, description, NdComparisonTypeName, null, EchoingFileState.UploadInProgress);
			try
			{
				document.SaveDocumentWithoutReopening(documentAttachmentEchoInfo.LocalFileName, attachmenType);
			}
			catch (Exception exc)
			{
				// On a failed save the registration is deleted again, so no attachment entry is
				// left without a file.
				ExceptionLogger.Handle(exc);

				adapter.DeleteDocumentAttachment(documentAttachmentEchoInfo.LocalFileName);
				MessageProvider.ShowError(Resources.SaveAttachmentErrorMessage);

				return null;
			}

			if (attachmenType.IsExport)
			{
				// After an export the source document is marked as having no changes.
				document.HasChanges = false;
			}

			// uploading / scheduled uploading - to unforce closing
			// unforced closing - save as new version
			// upload forced closing - save as new document
			adapter.UpdateAttachmentState(documentAttachmentEchoInfo.LocalFileName, EchoingFileState.Pending);

			// to avoid uploading loop for SaveAndUpload case
			// because upload-flow proceeding event from word will be before the event from ndapp document saving
			adapter.UpdateAttachmentLastUsedDate(documentAttachmentEchoInfo.LocalFileName, documentAttachmentEchoInfo.LaseUsedUtcTicks + TimeSpan.FromDays(1).Ticks);

			// Just before this return, the last-used time is pushed one day ahead, which adds
			// TimeSpan.FromDays(1).Ticks, or 864,000,000,000 ticks, to the stored value.
			return documentAttachmentEchoInfo;
		}
	}
}
