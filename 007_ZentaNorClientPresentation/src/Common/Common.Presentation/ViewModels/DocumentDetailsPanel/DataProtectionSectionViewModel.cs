/*
 * Loads and shows the data-protection classification and policies of the one file selected in the
 * details panel. A worker task first checks whether any repository of the user's membership
 * enables document-interaction access mode, which sets IsVisible and then releases a gate event.
 * Loading is attempted from three places: when that check finishes, when a new selection arrives,
 * and when the section is expanded. LoadClassificationData drops a request until the gate is open,
 * the section is visible and the current selection has not been loaded yet, so each selection is
 * fetched at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
	public class DataProtectionSectionViewModel : PanelSectionViewModel
	{
		private readonly IExceptionLogger exceptionLogger;
		private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

		private DlpItemInfo classification;
		private List<DlpItemInfo> dlpPolicyInfoes;
		private bool areItemsLoaded;
		/// <summary>
		/// Stays unset until the membership check has finished, whether it succeeded or threw;
		/// LoadClassificationData reads it to skip loads that would otherwise use a not-yet-known
		/// IsVisible.
		/// </summary>
		private ManualResetEventSlim visibilityInitializedResetEvent;

		public DataProtectionSectionViewModel(IExceptionLogger exceptionLogger, INdFileExplorerAdapter ndFileExplorerAdapter)
		{
			this.exceptionLogger = exceptionLogger;
			this.ndFileExplorerAdapter = ndFileExplorerAdapter;

			visibilityInitializedResetEvent = new ManualResetEventSlim(initialState: false)
				.DisposeWith(disposable: this);
			// The membership lookup runs off the calling thread; if it throws, IsVisible keeps the
			// base-class default of true, and the finally block still opens the gate.
			Task.Run(() =>
			{
				try
				{
					var membership = ndFileExplorerAdapter.GetMembership().ToResult();
					// The section is visible only if at least one repository has the flag; a null
					// membership or null repository list gives false.
					IsVisible = membership?.Repositories?.Any(repository =>
						repository.Options.HasFlag(RepositoryOptions.DocumentInteractionAccessModeEnabled)) ?? false;
				}
				finally
				{
					visibilityInitializedResetEvent.Set();
					// Retries on the UI scheduler, because an expand that happened before the gate
					// opened was dropped by LoadClassificationData.
					RxApp.MainThreadScheduler.Schedule(() =>
					{
						if (IsExpanded)
						{
							LoadClassificationData();
						}
					});
				}
			});
			SetSelectedItems.SubscribeSafe(selectedItems =>
			{
				IsLoading = true;
				try
				{
					SelectedDocument = (selectedItems as IEnumerable<DirectoryContentItemViewModel>)?
						.OfType<FileItemViewModel>()
						.FirstOrDefault();
					// Cleared so that the next load fetches data for the new document instead of
					// stopping at the loaded check.
					areItemsLoaded = false;
					if (IsDetailsPanelOpened && IsDetailsPanelVisible && IsExpanded)
					{
						LoadClassificationData();
					}
				}
				finally
				{
					IsLoading = false;
				}
			}, exceptionLogger).DisposeWith(disposable: this);
			// WhenAnyValue also emits the current value on subscription, so a section that is
			// already expanded tries to load immediately; collapsing never triggers a load.
			this.WhenAnyValue(viewModel => viewModel.IsExpanded)
				.Where(isExpanded => isExpanded)
				.SubscribeSafe(_ => LoadClassificationData(), exceptionLogger).DisposeWith(this);
		}

		private void LoadClassificationData()
		{
			// Returns quietly; the scheduled retry in the constructor's finally block covers a
			// section that is expanded at this point.
			if (!visibilityInitializedResetEvent.IsSet)
			{
				return;
			}
			if (areItemsLoaded || !IsVisible)
			{
				return;
			}
			if (SelectedDocument != null)
			{
				var result = new OperationResult<DocumentInfo>();
				try
				{
					// If this call throws, the exception is logged and the HasResult check below
					// runs on the freshly constructed result.
					result = ndFileExplorerAdapter
						.GetDocumentInfo(SelectedDocument.Model.Id, optionalAttributes: OptionalAttributesHolder.DocumentClassificationInfo);
				}
				catch (Exception exception)
				{
					exceptionLogger.Log(exception);
				}
				if (result.HasResult)
				{
					Classification = result.Result.DlpClassificationInfoes != null
						? new DlpItemInfo(result.Result.DlpClassificationInfoes, $"{AutomationId}_ClassificationFieldValue_{result.Result.DlpClassificationInfoes.Id}")
						: CreateEmptyDlpItemInfo(true);
					// Policies are sorted by ResolutionSource, highest first, and each gets an
					// automation id from its Id, for example
					// "DataProtectionSection_PolicyFieldValue_7" for Id 7; a null or empty list
					// becomes a single "none" entry.
					DlpPolicyInfoes = result.Result.DlpPolicyInfoes is not {Count: > 0}
						? [CreateEmptyDlpItemInfo(false)]
						: result.Result.DlpPolicyInfoes.OrderByDescending(i => i.ResolutionSource)
							.Select(i => new DlpItemInfo(i, $"{AutomationId}_PolicyFieldValue_{i.Id}"))
							.ToList();
					ShowError = false;
				}
				else
				{
					// On failure, both fields fall back to "none" placeholders and the section
					// shows the formatted load-failure message.
					Classification = CreateEmptyDlpItemInfo(true);
					DlpPolicyInfoes = [CreateEmptyDlpItemInfo(false)];
					ShowError = true;
					ErrorText = string.Format(Properties.Resources.DetailsPanelSectionFailedToLoadMessage, SectionName);
				}
			}
			else
			{
				// With no file selected, placeholders are shown without a server call and without
				// touching the error state.
				Classification = CreateEmptyDlpItemInfo(true);
				DlpPolicyInfoes = [CreateEmptyDlpItemInfo(false)];
			}
			// Set on every path that passes the gates, including failure, so a failed load is not
			// retried until the selection changes.
			areItemsLoaded = true;
		}

		/// <summary>
		/// Placeholder ids have no item-id suffix, for example
		/// "DataProtectionSection_ClassificationFieldValue".
		/// </summary>
		private DlpItemInfo CreateEmptyDlpItemInfo(bool isClassification)
		{
			return new DlpItemInfo(
				Properties.Resources.NoneText, 
				isClassification? AutomationId + "_ClassificationFieldValue" : AutomationId + "_PolicyFieldValue");
		}
		
		public override void InitializeAction(BaseRepositoryBrowserViewModel browserViewModel)
		{
		}
		
		public override string SectionName => Properties.Resources.DataProtectionSectionName;

		public override string AutomationId => "DataProtectionSection";

		public DlpItemInfo Classification
		{
			get => classification;
			set => this.RaiseAndSetIfChanged(ref classification, value);
		}

		public List<DlpItemInfo> DlpPolicyInfoes
		{
			get => dlpPolicyInfoes;
			set => this.RaiseAndSetIfChanged(ref dlpPolicyInfoes, value);
		}
	}
}
