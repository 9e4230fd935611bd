/*
 * Holds a host name for display and works out an upper-cased region label from it. Known hosts are
 * looked up in a fixed table, and any other host returns its own name in upper case.
 */
using ReactiveUI;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.ViewModels
{
  public class HostViewModel : ReactiveObject
  {
    /// <summary>
    /// Keys are matched exactly, using the dictionary's default case-sensitive comparer.
    /// </summary>
    private static readonly Dictionary<string, string> hostsWithRegions = new Dictionary<string, string>
    {
      {"vault.velvedex.com", "Vault US"},
      {"eu.zentanor.com", "eu"},
      {"preview.zentanor.com", "Preview"},
      {"ducot.zentanor.com", "ducot"},
      {"au.zentanor.com", "Australia"},
      {"de.zentanor.com", "Germany"},
      {"gov.zentanor.us", "Gov"},
      {"can.zentanor.com", "Can"}
    };

    private string hostName;

    public string Name
    {
      get => hostName;
      set
      {
        this.RaiseAndSetIfChanged(ref hostName, value);
        // Region is computed from Name, so a change to it is raised whenever Name is set.
        this.RaisePropertyChanged(nameof(Region));
      }
    }

    public string Region
    {
      get
      {
        var region = Name;
        if (hostsWithRegions.TryGetValue(Name, out var mappedRegion))
          region = mappedRegion;
        return region.ToUpper();
      }
    }

    public HostViewModel(string hostName)
    {
      this.hostName = hostName;
    }
  }
}
