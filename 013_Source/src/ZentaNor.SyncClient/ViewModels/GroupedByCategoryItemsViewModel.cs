/*
 * Builds one group view model for each incoming list. A group keeps only results whose extension
 * is not blank and not the saved-search extension, compared ignoring case. Each kept result is
 * wrapped by the factory along with the shared sync items.
 */
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.ViewModels
{
  public class GroupedByCategoryItemsViewModel : ReactiveList<NdItemsGroupViewModel>
  {
    private const string NdSavedSearchExtension = "ndsq";

    public GroupedByCategoryItemsViewModel(IEnumerable<NdList> itemsGroups, List<SyncItem> syncItems, ViewModelFactory viewModelFactory)
    {
      foreach (var group in itemsGroups)
      {
        // Results with a blank extension are dropped as well. Select is deferred, so the factory
        // runs only when the group enumerates the sequence.
        var groupItems = group.Results.Where(d =>
          !string.IsNullOrWhiteSpace(d.Extension) && !d.Extension.Equals(NdSavedSearchExtension, StringComparison.OrdinalIgnoreCase))
            .Select(d => viewModelFactory.CreateNdItemViewModel(d, syncItems));

        Add(new NdItemsGroupViewModel(group.Name, groupItems));
      }
    }
  }
}
