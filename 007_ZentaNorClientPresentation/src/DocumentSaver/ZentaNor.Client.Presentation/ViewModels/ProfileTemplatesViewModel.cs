/*
 * Supplies a bindable list of profile templates for a cabinet, and the list always starts with the
 * recent template given to the constructor. InitializeProfileTemplates stores the cabinet id. It
 * either uses a list the caller supplies or fetches one through the cabinet management adapter
 * with Observable.Start. The refresh command repeats that fetch for the stored id. The loading,
 * loaded and enabled flags are reset when a fetch starts and set again when it ends, so a view can
 * bind to them to show progress and block selection.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;

using ReactiveUI;

using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using static ZentaNor.Client.Common.Extensions.DisposableExtensions;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class ProfileTemplatesViewModel : ViewModelReactiveObject
  {
    private ICabinetManagementAdapter CabinetManagementAdapter;
    private ICollection<NdProfileTemplate> profileTemplates;
    private IExceptionLogger Logger;
    private NdProfileTemplate recentProfileTemplate;
    private NdProfileTemplate selectedProfileTemplate;
    private bool isProfileTemplatesLoading;
    private bool isProfileTemplatesLoaded;
    private bool isProfileTemplatesEnabled;
    private bool showProfileTemplates;
    private string cabinetId;

    public ProfileTemplatesViewModel(ICabinetManagementAdapter cabinetManagementAdapter, IExceptionLogger exceptionLogger, NdProfileTemplate recentProfileTemplate)
    {
      CabinetManagementAdapter = cabinetManagementAdapter;
      Logger = exceptionLogger;
      this.recentProfileTemplate = recentProfileTemplate;

      RefreshProfileTemplatesCommand = ReactiveCommand.Create();

      // The refresh command reads the cabinetId field when it runs, so it reloads whichever
      // cabinet InitializeProfileTemplates was last given.
      RefreshProfileTemplatesCommand
        .SubscribeUISafe(_ => {
          LoadProfileTemplates(cabinetId);
        }, Logger)
        .DisposeWith(this);
    }

    public void InitializeProfileTemplates(string cabinetId, List<NdProfileTemplate> templates = null)
    {
      this.cabinetId = cabinetId;

      // A list from the caller skips the fetch. An empty list still gives a one-item list that
      // holds only the recent template.
      if(templates != null)
      {
        SetProfileTemplates(templates);

        return;
      }

      LoadProfileTemplates(cabinetId);
    }

    private void LoadProfileTemplates(string cabinetId)
    {
      // The list is cleared and selection disabled before the fetch, so a stale list can't be
      // chosen while the new one loads.
      IsProfileTemplatesLoading = true;
      IsProfileTemplatesEnabled = false;
      ProfileTemplates = null;

      Observable.Start(() => CabinetManagementAdapter.GetProfileTemplates(cabinetId))
                .Catch<Rest.Contracts.Models.OperationResult<List<NdProfileTemplate>>, System.Exception>(ex => {
                    Logger.Log(ex, true, false);
                    IsProfileTemplatesEnabled = false;
                    IsProfileTemplatesLoaded = false;
                    IsProfileTemplatesLoading = false;

                    return Observable.Return<Rest.Contracts.Models.OperationResult<List<NdProfileTemplate>>>(null);
                })
                .SubscribeUISafe(templates =>
                {
                  if(templates != null)
                  {
                    // A result of 3 templates gives a list of 4 items, with the recent template
                    // first. A successful call without a result shows only the recent template. An
                    // unsuccessful call leaves the list null from the reset above.
                    if(templates.HasResult)
                    {
                      ProfileTemplates = new List<NdProfileTemplate>() { recentProfileTemplate }.Concat(templates.Result).ToList();
                    }
                    else if(templates.IsSuccessful)
                    {
                      ProfileTemplates = new List<NdProfileTemplate>() { recentProfileTemplate };
                    }

                    IsProfileTemplatesEnabled = templates.IsSuccessful;
                    IsProfileTemplatesLoading = false;
                    // Loaded shows whether any item ended up in the list. It is false after an
                    // unsuccessful call even though loading has finished.
                    IsProfileTemplatesLoaded = ProfileTemplates?.Any() ?? false;
                  }
                }, Logger)
                .DisposeWith(this);
    }

    private void SetProfileTemplates(List<NdProfileTemplate> templates)
    {
      ProfileTemplates = new List<NdProfileTemplate>() { recentProfileTemplate }.Concat(templates).ToList();
      IsProfileTemplatesEnabled = true;
      IsProfileTemplatesLoaded = true;
      IsProfileTemplatesLoading = false;
    }

    public ICollection<NdProfileTemplate> ProfileTemplates
    {
      get => profileTemplates;
      set => this.RaiseAndSetIfChanged(ref profileTemplates, value);
    }

    public bool IsProfileTemplatesLoading
    {
      get => isProfileTemplatesLoading;
      set => this.RaiseAndSetIfChanged(ref isProfileTemplatesLoading, value);
    }

    public bool IsProfileTemplatesLoaded
    {
      get => isProfileTemplatesLoaded;
      set => this.RaiseAndSetIfChanged(ref isProfileTemplatesLoaded, value);
    }

    public bool IsProfileTemplatesEnabled
    {
      get => isProfileTemplatesEnabled;
      set => this.RaiseAndSetIfChanged(ref isProfileTemplatesEnabled, value);
    }

    public IReactiveCommand<object> RefreshProfileTemplatesCommand { get; private set; }

    /// <summary>
    /// The setter raises no change notification and doesn't rebuild ProfileTemplates. A new value
    /// only appears in the next list built by a load or by InitializeProfileTemplates.
    /// </summary>
    public NdProfileTemplate RecentProfileTemplate
    {
      get => recentProfileTemplate;
      set => recentProfileTemplate = value;
    }


    public NdProfileTemplate SelectedProfileTemplate
    {
      get => selectedProfileTemplate;
      set => this.RaiseAndSetIfChanged(ref selectedProfileTemplate, value);
    }
    public bool ShowProfileTemplates
    {
      get => showProfileTemplates;
      set => this.RaiseAndSetIfChanged(ref showProfileTemplates, value);
    }
  }
}
