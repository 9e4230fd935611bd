/*
 * Manages the edit-and-rename lifecycle of one entry name, identified by an envelope id and an
 * optional version number. Initialize sets that identity, and UpdateOriginalName supplies the
 * stored name. GoToEditModeCommand enters edit mode; CancelChangesCommand reverts the name, while
 * AcceptChangesCommand runs StartRenaming. StartRenaming holds a lock while it optionally checks
 * whether the document or version was deleted, validates and cleans Name, and then calls the
 * rename service on the async scheduler. The result is handled in a UI callback that keeps or
 * reverts the name, with RenamingStartedCommand and RenamingFinishedCommand executed with this
 * instance around the call.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class EntryNameViewModel : ViewModelReactiveObject
	{
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		private readonly IExceptionLogger exceptionLogger;
		private readonly IMessageProvider messageProvider;
		private readonly IScheduler asyncSchedulerInstance;
		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
		private readonly IEventStream eventStream;

		private string name;

		private bool isInEditMode;
		private bool isRenamingInProgress;
		private bool isFocusInTextBox;
		/// <summary>
		/// Starts true and is set false only when the deletion check in StartRenaming reports a
		/// deleted document or version; nothing here sets it back, so every later accept returns
		/// early.
		/// </summary>
		private bool canRename = true;

		/// <summary>
		/// Guards StartRenaming so that two accepts cannot both pass the IsRenamingInProgress check
		/// before one of them sets it.
		/// </summary>
		private object renamingProcessLocker = new object();

		private bool nameEditorIsMouseOver;

		public string Name
		{
			get { return this.name; }
			set { this.RaiseAndSetIfChanged(ref this.name, value); }
		}

		public bool NameEditorIsMouseOver
		{
			get { return this.nameEditorIsMouseOver; }
			set { this.RaiseAndSetIfChanged(ref this.nameEditorIsMouseOver, value); }
		}

		/// <summary>
		/// Indicates if Entry Name is in editing mode.
		/// </summary>
		public bool IsInEditMode
		{
			get { return this.isInEditMode; }
			set { this.RaiseAndSetIfChanged(ref this.isInEditMode, value); }
		}

		/// <summary>
		/// Indicates if renaming operation is in the progress
		/// </summary>
		public bool IsRenamingInProgress
		{
			get { return this.isRenamingInProgress; }
			set { this.RaiseAndSetIfChanged(ref this.isRenamingInProgress, value); }
		}

		public bool IsFocusInTextBox
		{
			get { return isFocusInTextBox; }
			set { this.RaiseAndSetIfChanged(ref isFocusInTextBox, value); }
		}

		/// <summary>
		/// Name of the item being renamed
		/// </summary>
		public string OriginalName { get; private set; }

		public string EnvelopeId { get; private set; }

		public int? VersionNumber { get; private set; }

		/// <summary>
		/// When true, StartRenaming queries document info before validating, and stops without
		/// renaming if the helper reports the document or version as deleted.
		/// </summary>
		public bool CheckDocumentOrVersionIsDeletedBeforeRenaming { get; set; }

		/// <summary>
		/// Drops all changes made on Entry Name and discard any editing action
		/// </summary>
		public IReactiveCommand<object> CancelChangesCommand { get; private set; }

		/// <summary>
		/// Called when user confirms changes made to Entry Name (renaming)
		/// </summary>
		public IReactiveCommand<object> AcceptChangesCommand { get; private set; }

		/// <summary>
		/// Brings Entry Name to Editing mode
		/// </summary>
		public IReactiveCommand<object> GoToEditModeCommand { get; private set; }

		/// <summary>
		/// Is fired when user moves mouse out of Entry's Name
		/// </summary>
		public IReactiveCommand<object> NameEditorMouseLeaveCommand { get; private set; }

		/// <summary>
		/// Is fired when user moves mouse over Entry's Name
		/// </summary>
		public IReactiveCommand<object> NameEditorMouseEnterCommand { get; private set; }

		/// <summary>
		/// Both commands are created in the constructor with an always-true can-execute and emit
		/// their parameter cast to EntryNameViewModel, or null if it is not one; their setters are
		/// public, so outside code can replace them.
		/// </summary>
		public IReactiveCommand<EntryNameViewModel> RenamingFinishedCommand { get; set; }
		public IReactiveCommand<EntryNameViewModel> RenamingStartedCommand { get; set; }

		public EntryNameViewModel(
			IEchoingServiceAdapter echoingServiceAdapter,
			IExceptionLogger exceptionLogger,
			IMessageProvider messageProvider,
			IScheduler asyncSchedulerInstance,
			INdFileExplorerAdapter ndFileExplorerAdapter,
			IEventStream eventStream)
		{
			this.echoingServiceAdapter = echoingServiceAdapter;
			this.exceptionLogger = exceptionLogger;
			this.messageProvider = messageProvider;
			this.asyncSchedulerInstance = asyncSchedulerInstance;
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;
			this.eventStream = eventStream;

			// Edit mode can be entered only while no rename is in flight, because the can-execute
			// is the negation of IsRenamingInProgress.
			this.GoToEditModeCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsRenamingInProgress)
						.Select(value => !value))
					.OnExecuteCompletedSafe(_ => this.GoToEditMode(), exceptionLogger)
					.DisposeWith(this);

			// Cancel is executable only while IsInEditMode is true.
			this.CancelChangesCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsInEditMode), asyncSchedulerInstance)
				.DisposeWith(this);

			this.CancelChangesCommand.SubscribeUISafe(_ =>
					{
						this.Name = OriginalName; //changes are cancelled, restoring the original name to be displayed
						this.ExitFromEditMode();
					}, exceptionLogger)
				.DisposeWith(this);

			// Accept has no can-execute condition, so duplicate or late accepts are filtered
			// inside StartRenaming instead.
			this.AcceptChangesCommand = ReactiveCommand.Create(scheduler: this.asyncSchedulerInstance)
				.DisposeWith(this);

			this.AcceptChangesCommand.SubscribeUISafe(_ => this.StartRenaming(), exceptionLogger).DisposeWith(this);

			this.RenamingFinishedCommand = new ReactiveCommand<EntryNameViewModel>(
					Observable.Return(true),
					param => Observable.Return(param as EntryNameViewModel))
				.DisposeWith(this);

			this.RenamingStartedCommand = new ReactiveCommand<EntryNameViewModel>(
					Observable.Return(true),
					param => Observable.Return(param as EntryNameViewModel))
				.DisposeWith(this);

			this.NameEditorMouseLeaveCommand =
				ReactiveCommand
					.Create()
					.OnExecuteCompleted(_ => this.NameEditorIsMouseOver = false)
					.DisposeWith(this);

			this.NameEditorMouseEnterCommand =
				ReactiveCommand
					.Create()
					.OnExecuteCompleted(_ => this.NameEditorIsMouseOver = true)
					.DisposeWith(this);
		}

		/// <summary>
		/// Clears the focus flag together with edit mode so the view stops focusing the text box.
		/// </summary>
		private void ExitFromEditMode()
		{
			this.IsInEditMode = false;
			this.IsFocusInTextBox = false;
		}

		private void StartRenaming()
		{
			lock (renamingProcessLocker)
			{
				// A previous rename is still waiting for its service result.
				if (IsRenamingInProgress)
				{
					return;
				}

				if (!canRename)
					return;

				if (CheckDocumentOrVersionIsDeletedBeforeRenaming)
				{
					var activityOperationResult = ndFileExplorerAdapter.GetDocumentInfo(EnvelopeId, VersionNumber, OptionalAttributesHolder.CheckDocumentIsDeleted, true, true, null);

					// On a reported deletion the typed name stays as it is and edit mode is not
					// exited here; only canRename is switched off.
					if (DocumentOrVersionIsDeletedCheckingHelper.CheckDocumentOrVersionIsDeleted(activityOperationResult, EnvelopeId, VersionNumber,eventStream))
					{
						canRename = false;
						return;
					}
				}

				// ValidateName runs first and may rewrite Name by stripping invalid characters and
				// trimming, so " Report " becomes "Report" and counts as unchanged against
				// "Report". The comparison is ordinal, so a case-only change such as "report"
				// still goes to the service.
				if (!this.ValidateName() || string.Equals(this.OriginalName, this.Name, StringComparison.Ordinal))
				{
					this.Name = this.OriginalName;
					this.CancelChangesCommand.Execute(null);
					return;
				}

				// The flag is set before leaving edit mode and firing RenamingStarted, which
				// disables GoToEditModeCommand for the whole service call.
				this.IsRenamingInProgress = true;
				this.ExitFromEditMode();
				this.RenamingStartedCommand.Execute(this);

				// The service call runs on asyncSchedulerInstance while the lock only covers
				// scheduling it. Each rename adds one more subscription to this view model's
				// disposables.
				Observable.Start(() => this.echoingServiceAdapter.RenameDocument(this.EnvelopeId, this.OriginalName, this.Name), this.asyncSchedulerInstance)
					.SubscribeUISafe(result =>
					{
						// Success needs both a present result and a true value; anything else
						// reverts the displayed name.
						if (result.HasResult && result.Result)
						{
							//saving the original name
							this.OriginalName = this.Name;
						}
						else
						{
							//restoring the original name
							this.Name = this.OriginalName;
						}
						// Cleared before RenamingFinished fires so listeners see the final names
						// with the flag already off.
						this.IsRenamingInProgress = false;

						this.RenamingFinishedCommand.Execute(this);
					}, this.exceptionLogger)
					.DisposeWith(this);
			}
		}

		/// <summary>
		/// Returns whether Name is usable and may rewrite it along the way. For example, "a/b "
		/// shows an error, is split on '/' and joined to "ab ", and is then trimmed to "ab".
		/// </summary>
		private bool ValidateName()
		{
			if (string.IsNullOrWhiteSpace(this.Name))
				return false;

			if (this.Name.Intersect(Path.GetInvalidFileNameChars()).Any())
			{
				this.messageProvider.ShowError(Resources.DocumentRenameInvalidName, false, false);

				this.Name = string.Join(string.Empty, this.Name.Split(Path.GetInvalidFileNameChars()));

				if (string.IsNullOrWhiteSpace(this.Name))
					return false;
			}

			this.Name = this.Name.Trim();


			// A reserved name is reported and rejected; the trimmed text is left in Name and
			// StartRenaming then restores the original.
			bool fileNameReserved = Common.Contracts.Infrastructure.FileNameNormalization.ValidateIfFileNameReserved(this.Name);

			if (fileNameReserved)
			{
				messageProvider.ShowError(Resources.DocumentRenameReservedFileName, false, false);
				return false;

			}

			return !string.IsNullOrWhiteSpace(this.Name);
		}

		public void GoToEditMode()
		{
			this.IsInEditMode = true;
			this.IsFocusInTextBox = true;
		}

		/// <summary>
		/// EnvelopeId and VersionNumber are what the deletion check and the rename call use.
		/// </summary>
		public void Initialize(string envelopeId, int? versionNumber = null)
		{
			this.EnvelopeId = envelopeId;
			this.VersionNumber = versionNumber;
		}

		/// <summary>
		/// OriginalName is always updated, but the displayed Name is overwritten only when nobody
		/// is editing and no rename is pending, so typed text is not lost. If a rename is pending,
		/// its callback either replaces OriginalName on success or restores the updated one on
		/// failure.
		/// </summary>
		public void UpdateOriginalName(string originalEntryName)
		{
			this.OriginalName = originalEntryName;

			if (!this.IsInEditMode && !this.IsRenamingInProgress)
				this.Name = originalEntryName;
		}
	}
}
