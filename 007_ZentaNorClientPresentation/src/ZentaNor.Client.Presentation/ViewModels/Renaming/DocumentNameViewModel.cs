/*
 * Checks and submits a new document name. Initialize stores the envelope id and an optional
 * version number. ValidateName strips invalid file-name characters, trims the result and rejects
 * reserved names. CheckItemIsDeleted fetches the document info from the file explorer adapter, and
 * the deletion helper decides from that info, the id, the version and the event stream. RenameItem
 * sends the envelope id, OriginalName and Name to the echoing service adapter. Initialize must run
 * first, because both the deletion check and the rename read EnvelopeId.
 */
namespace ZentaNor.Client.Presentation.ViewModels.Renaming
{
	using System.IO;
	using System.Linq;
	using System.Reactive.Concurrency;
	using Common.Contracts.Infrastructure;
	using Common.Contracts.Interfaces;
	using Common.Contracts.netfx.System.Reactive;
	using Common.Helpers;
	using Helpers;
	using Properties;
	using Rest.Contracts.Models;

	public class DocumentNameViewModel : EntryNameViewModel
	{
		private readonly IMessageProvider messageProvider;
		private readonly IEventStream eventStream;
		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
		private readonly IEchoingServiceAdapter echoingServiceAdapter;

		public DocumentNameViewModel(
			IEchoingServiceAdapter echoingServiceAdapter,
			IExceptionLogger exceptionLogger,
			IMessageProvider messageProvider,
			IScheduler asyncSchedulerInstance,
			INdFileExplorerAdapter ndFileExplorerAdapter,
			IEventStream eventStream)
			: base(exceptionLogger, asyncSchedulerInstance)
		{
			this.messageProvider = messageProvider;
			this.eventStream = eventStream;
			this.echoingServiceAdapter = echoingServiceAdapter;
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;
		}

		public void Initialize(string envelopeId, int? versionNumber = null)
		{
			EnvelopeId    = envelopeId;
			VersionNumber = versionNumber;
		}

		protected override bool ValidateName()
		{
			if (string.IsNullOrWhiteSpace(Name))
			{
				return false;
			}

			// The invalid set is the platform's Path.GetInvalidFileNameChars. After the error is
			// shown, those characters are removed by split and join, so "a?b" becomes "ab". A name
			// made only of them is rejected.
			if (Name.Intersect(Path.GetInvalidFileNameChars()).Any())
			{
				messageProvider.ShowError(Resources.DocumentRenameInvalidName);

				Name = string.Join(string.Empty, Name.Split(Path.GetInvalidFileNameChars()));
				if (string.IsNullOrWhiteSpace(Name))
				{
					return false;
				}
			}

			Name = Name.Trim();

			// The reserved-name check runs after trimming, so padding cannot hide a reserved name
			// from it.
			if (FileNameNormalization.ValidateIfFileNameReserved(Name))
			{
				messageProvider.ShowError(Resources.DocumentRenameReservedFileName);

				return false;
			}

			return !string.IsNullOrWhiteSpace(Name);
		}

		protected override bool CheckItemIsDeleted()
		{
			// A null VersionNumber is passed unchanged to both the lookup and the helper.
			var documentInfo = ndFileExplorerAdapter.GetDocumentInfo(
				EnvelopeId,
				VersionNumber,
				OptionalAttributesHolder.CheckDocumentIsDeleted);

			if (DocumentOrVersionIsDeletedCheckingHelper.CheckDocumentOrVersionIsDeleted(
				    documentInfo,
				    EnvelopeId,
				    VersionNumber,
				    eventStream))
			{
				return true;
			}

			return false;
		}

		protected override OperationResult<bool> RenameItem()
		{
			return echoingServiceAdapter.RenameDocument(EnvelopeId, OriginalName, Name);
		}

		public string EnvelopeId { get; private set; }

		public int? VersionNumber { get; private set; }
	}
}
