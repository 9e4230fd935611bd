/*
 * Drives the document details panel: it owns the section view models and fans the current
 * selection and the panel's opened and visible flags out to them. RefreshContent accepts a
 * selection only when it holds exactly one file. It forwards that selection to every section right
 * away if the panel is both visible and opened; otherwise it keeps the selection as pending and
 * replays it when IsDetailsPanelOpened changes. InvalidateVisualState hides and disables the panel
 * for the home item. The expand-button tooltip follows the enabled and opened flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
	public class DetailsPanelViewModel : ViewModelReactiveObject
	{
		private readonly IExceptionLogger exceptionLogger;
		private readonly IPanelSectionProvider panelSectionProvider;

		private string panelWatermark;
		private string expandPanelButtonTooltip;
		private bool isExpandPanelButtonVisible;
		private bool isExpandPanelButtonEnabled;
		private bool showWatermark;
		private GridLength splitterPosition;
		private bool isDetailsPanelOpened;
		private bool isDetailsPanelVisible;
		private IEnumerable<DirectoryContentItemViewModel> itemsToLoad;
		private ObservableCollection<PanelSectionViewModel> sections;

		public DetailsPanelViewModel(IExceptionLogger exceptionLogger, IPanelSectionProvider panelSectionProvider)
		{
			this.exceptionLogger = exceptionLogger;
			this.panelSectionProvider = panelSectionProvider;

			Sections = panelSectionProvider.GetSections();
			PanelWatermark = Properties.Resources.DetailsPanelNoFileWatermark;
			IsExpandPanelButtonVisible = true;
			// While the button is enabled, the tooltip reflects whether the panel is opened; when
			// it is disabled, the tooltip is the not-available text.
			this.WhenAnyValue(viewModel => viewModel.IsExpandPanelButtonEnabled)
				.SubscribeUISafe(value =>
					ExpandPanelButtonTooltip = value
						? IsDetailsPanelOpened
							? Properties.Resources.DetailsPanelExpandedButtonTooltip
							: Properties.Resources.DetailsPanelCollapsedButtonTooltip
						: Properties.Resources.DetailsPaneIsNotAvailableTooltip, this.exceptionLogger).DisposeWith(disposable: this);

			// Sections read these flags when deciding whether to load, so every change is copied
			// to all of them; the initial WhenAnyValue emission seeds them at construction.
			this.WhenAnyValue(viewModel => viewModel.IsDetailsPanelVisible)
				.SubscribeUISafe(_ =>
				{
					foreach (var section in Sections)
					{
						section.IsDetailsPanelVisible = IsDetailsPanelVisible;
					}
				}, this.exceptionLogger).DisposeWith(disposable: this);

			this.WhenAnyValue(viewModel => viewModel.IsDetailsPanelOpened)
				.SubscribeUISafe(value =>
				{
					foreach (var section in Sections)
					{
						section.IsDetailsPanelOpened = IsDetailsPanelOpened;
					}

					// Replays a selection that arrived while the panel was closed or hidden;
					// RefreshContent clears itemsToLoad once it has pushed the items to the
					// sections.
					if (itemsToLoad != null)
					{
						RefreshContent.Execute(itemsToLoad);
					}

					// Overwrites the tooltip based only on the opened state, without checking
					// whether the button is enabled.
					ExpandPanelButtonTooltip = value
						? Properties.Resources.DetailsPanelExpandedButtonTooltip
						: Properties.Resources.DetailsPanelCollapsedButtonTooltip;
				}, this.exceptionLogger).DisposeWith(disposable: this);

			// The parameter is expected to be the current navigation item; any other object
			// becomes null in SetVisibility and counts as not being the home item.
			InvalidateVisualState = ReactiveCommand.Create();
			InvalidateVisualState.SubscribeSafe(
				container => SetVisibility(container as ItemViewModel), exceptionLogger).DisposeWith(this);

			this.WhenAnyValue(viewModel => viewModel.IsExpandPanelButtonEnabled)
				.SubscribeUISafe(value =>
					ExpandPanelButtonTooltip = value
						? isDetailsPanelOpened
							? Properties.Resources.DetailsPanelExpandedButtonTooltip
							: Properties.Resources.DetailsPanelCollapsedButtonTooltip
						: Properties.Resources.DetailsPaneIsNotAvailableTooltip, this.exceptionLogger).DisposeWith(disposable: this);

			RefreshContent = ReactiveCommand.Create();
			RefreshContent
				.SubscribeSafe(selectedItems =>
				{
					var items = selectedItems as IEnumerable<DirectoryContentItemViewModel>;
					// Only a selection with exactly one file counts; for example, two files plus a
					// folder gives a count of 2, and null or empty input is treated the same way,
					// showing the watermark.
					if (items?.OfType<FileItemViewModel>().Count() == 1)
					{
						ShowWatermark = false;
						if (IsDetailsPanelVisible && isDetailsPanelOpened)
						{
							// Runs off the calling thread. Each section first resets IsExpanded to
							// its default and then receives the items, so a section that defaults
							// to collapsed does not fetch until the user expands it.
							Observable.Start(() =>
							{
								foreach (var section in Sections)
								{
									section.RestoreDefaultExpandedState.Execute(null);
									section.SetSelectedItems.Execute(items);
								}
							});
							itemsToLoad = null;
						}
						else
						{
							// Kept until IsDetailsPanelOpened changes; a later change of
							// IsDetailsPanelVisible alone does not replay it.
							itemsToLoad = items;
						}
					}
					else
					{
						ShowWatermark = true;
						itemsToLoad = null;
					}
				}, exceptionLogger).DisposeWith(disposable: this);
		}

		public void InitializeSectionsActions(BaseRepositoryBrowserViewModel browserViewModel)
		{
			foreach (var section in Sections)
			{
				section.InitializeAction(browserViewModel);
			}
		}

		private void SetVisibility(ItemViewModel itemViewModel)
		{
			// A single assignment chain keeps the visible and enabled flags equal: both are false
			// for a home item and true for anything else.
			IsDetailsPanelVisible = IsExpandPanelButtonEnabled = !(itemViewModel is HomeItemViewModel);
		}

		#region property

		public ObservableCollection<PanelSectionViewModel> Sections
		{
			get => sections;
			set => this.RaiseAndSetIfChanged(ref sections, value);
		}

		public IReactiveCommand<object> RefreshContent { get; private set; }

		public IReactiveCommand<object> CancelLoading { get; private set; }

		public IReactiveCommand<object> InvalidateVisualState { get; private set; }

		public string PanelWatermark
		{
			get => panelWatermark;
			private set => this.RaiseAndSetIfChanged(ref panelWatermark, value);
		}

		public string ExpandPanelButtonTooltip
		{
			get => expandPanelButtonTooltip;
			private set => this.RaiseAndSetIfChanged(ref expandPanelButtonTooltip, value);
		}

		public bool IsExpandPanelButtonVisible
		{
			get => isExpandPanelButtonVisible;
			set => this.RaiseAndSetIfChanged(ref isExpandPanelButtonVisible, value);
		}

		public bool IsExpandPanelButtonEnabled
		{
			get => isExpandPanelButtonEnabled;
			set => this.RaiseAndSetIfChanged(ref isExpandPanelButtonEnabled, value);
		}

		public bool IsDetailsPanelVisible
		{
			get => isDetailsPanelVisible;
			set => this.RaiseAndSetIfChanged(ref isDetailsPanelVisible, value);
		}

		public bool IsDetailsPanelOpened
		{
			get => isDetailsPanelOpened;
			set => this.RaiseAndSetIfChanged(ref isDetailsPanelOpened, value);
		}

		public GridLength SplitterPosition
		{
			get => splitterPosition;
			set => this.RaiseAndSetIfChanged(ref splitterPosition, value);
		}

		public bool ShowWatermark
		{
			get => showWatermark;
			set => this.RaiseAndSetIfChanged(ref showWatermark, value);
		}

		#endregion property
	}
}
