/*
 * Wraps one NdVersion for a list, writing Description and IsOfficial changes back into that model.
 * It also derives a display title and an automation id from the version and its file item.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
  using ZentaNor.Rest.Contracts.Models.V1;

  using ReactiveUI;

  public class VersionItemViewModel : BaseListItemViewModel
  {
    private readonly NdVersion versionItem;

    private readonly ItemContent.DirectoryContent.FileItemViewModel fileItem;

    private string description;

    private bool isSearchMatch;

    private bool isOfficial = false;

    public VersionItemViewModel(NdVersion model, ItemContent.DirectoryContent.FileItemViewModel fileItem, string documentTypeFilter)
      : base(documentTypeFilter, model.Extension)
    {
      this.fileItem = fileItem;
      this.versionItem = model;
      // Going through the property also writes the same value back into the model. isOfficial is
      // set on the field directly, with no notification.
      this.Description = model.Description;
      this.isOfficial = model.IsOfficial;
    }

    public NdVersion VersionItem => this.versionItem;

    public string Description
    {
      get { return this.description; }
      set
      {
        this.RaiseAndSetIfChanged(ref this.description, value);
        // The write-through happens even when the value is unchanged.
        this.versionItem.Description = value;
      }
    }

    public bool IsSearchMatch
    {
      get { return this.isSearchMatch; }
      set { this.RaiseAndSetIfChanged(ref this.isSearchMatch, value); }
    }

    public override string Extension => this.VersionItem.Extension;

    public string Title
    {
      get
      {
        // Example: label "2" and name "Draft" give "V 2: Draft". A blank or whitespace name gives
        // just "V 2".
        if (!string.IsNullOrWhiteSpace(this.VersionItem.VersionName))
        {
          return string.Format("V {0}: {1}", this.VersionItem.VersionLabel, this.VersionItem.VersionName);
        }

        return string.Format("V {0}", this.VersionItem.VersionLabel);
      }
    }

    public ItemContent.DirectoryContent.FileItemViewModel FileItem => this.fileItem;

    public bool IsOfficial
    {
      get { return this.isOfficial; }
      set
      {
        this.RaiseAndSetIfChanged(ref this.isOfficial, value);
        this.versionItem.IsOfficial = value;
      }
    }

    public override string AutomationId
    {
      get
      {
        // Example: file identifier "f1" and version number 3 give "f1_3_VersionItem".
        return $"{this.fileItem.Identifier}_{this.VersionItem.Number}_VersionItem";
      }
    }
  }
}
