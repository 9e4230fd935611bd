/*
 * Base class for details-panel sections: it creates the shared commands and the state that
 * DetailsPanelViewModel pushes in and derived sections read. RestoreDefaultExpandedState and
 * Refresh are wired here; SetSelectedItems is left for subclasses to subscribe to.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;

public abstract class PanelSectionViewModel : ViewModelReactiveObject
{
	private bool isLoading;
	private bool showError;
	private string errorText;
	private bool isExpanded;
	private bool isVisible;
	private FileItemViewModel selectedDocument;
	

	public abstract void InitializeAction(BaseRepositoryBrowserViewModel browserViewModel);

	public abstract string SectionName { get; }

	public abstract string AutomationId { get; }

	protected PanelSectionViewModel()
	{
		Action = ReactiveCommand.Create().DisposeWith(this);

		SetSelectedItems = ReactiveCommand.Create().DisposeWith(this);

		RestoreDefaultExpandedState = ReactiveCommand.Create().DisposeWith(this);
		// Sets IsExpanded to DefaultExpandedState, which is false unless a subclass overrides it.
		RestoreDefaultExpandedState
			.Subscribe(_ => { IsExpanded = DefaultExpandedState; })
			.DisposeWith(disposable: this);

		Refresh = ReactiveCommand.Create().DisposeWith(this);
		// Re-sends the current document through SetSelectedItems as a one-element list; when
		// SelectedDocument is null, the list holds null, which a subclass's OfType filter drops.
		Refresh
			.Subscribe(_ => SetSelectedItems.Execute(
				new List<DirectoryContentItemViewModel>
				{
					SelectedDocument
				}))
			.DisposeWith(disposable: this);

		// Sections start out visible, and a subclass may hide itself later through the protected
		// setter.
		IsVisible = true;
	}

	protected virtual bool DefaultExpandedState => false;

	public bool ShowError
	{
		get => showError;
		set => this.RaiseAndSetIfChanged(ref showError, value);
	}

	public string ErrorText
	{
		get => errorText;
		protected set => this.RaiseAndSetIfChanged(ref errorText, value);
	}

	public IReactiveCommand<object> SetSelectedItems { get; set; }

	public IReactiveCommand<object> Refresh { get; set; }

	public IReactiveCommand<object> RestoreDefaultExpandedState { get; set; }

	public IReactiveCommand<object> Action { get; set; }

	public virtual bool IsActionVisible => false;

	public virtual string ActionName => string.Empty;

	public bool IsLoading
	{
		get => isLoading;
		set => this.RaiseAndSetIfChanged(ref isLoading, value);
	}

	public bool IsExpanded
	{
		get => isExpanded;
		set => this.RaiseAndSetIfChanged(ref isExpanded, value);
	}

	public bool IsVisible
	{
		get => isVisible;
		protected set => this.RaiseAndSetIfChanged(ref isVisible, value);
	}
	
	protected FileItemViewModel SelectedDocument
	{
		get => selectedDocument;
		set => this.RaiseAndSetIfChanged(ref selectedDocument, value);
	}

	/// <summary>
	/// Set by DetailsPanelViewModel for every section; only subclasses can read them.
	/// </summary>
	public bool IsDetailsPanelOpened { protected get; set; }

	public bool IsDetailsPanelVisible { protected get; set; }
}
