using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
  public class RecentLocationsConverter : IResponseConverter<List<RecentLocationStorageInfo>, ListViewResponse>
  {
    private readonly IResponseConverter<LocationsTree, DocumentModel> locationsConverter;
    // As opposed to item type actions, we assign priority to item type itself (not location path), e.g. .docx document is always more important file-wise
    // than .xlsx spreadsheet regardless of paths.
    // with that in mind, these priorities could covert also cabinets and repositories. We didn't include those since they should not be relevant
    // in our scenario and inclusion of those should be decided on later.
    private Dictionary<int, int> itemTypePriorities;

    public RecentLocationsConverter(IResponseConverter<LocationsTree, DocumentModel> locationsConverter)
    {
      this.locationsConverter = locationsConverter;
      // Every enum value starts at int.MaxValue. Unlisted types therefore rank below all listed
      // ones, and lookups never miss for defined values.
      itemTypePriorities = System.Enum.GetValues(typeof(StorageItemType))
        .Cast<int>()
        .ToDictionary(item => item, _ => int.MaxValue);
      // Currently these are three main supported file types (in the order of decreasing priority).
      itemTypePriorities[(int)StorageItemType.WordDocument] = 0;
      itemTypePriorities[(int)StorageItemType.ExcelDocument] = 1;
      itemTypePriorities[(int)StorageItemType.PowerPointDocument] = 2;
      itemTypePriorities[(int)StorageItemType.ZentaNorFile] = 3;
      // Markup-only HTML files should only demoted one extra step w.r.t NRTF and other Word documents (different extension but the same technology underneath).
      itemTypePriorities[(int)StorageItemType.HtmlDocument] = 4;
      itemTypePriorities[(int)StorageItemType.MhtDocument] = 4;
      // And then HTML document -- less overall priority, notice -- since it only supports inline actions (those aren't open actions).
      // So it shouldn't be the default for the file.
      itemTypePriorities[(int)StorageItemType.OutlookSavedMailMessage] = 5;
      // These are the only catch-all supported document types that also return a valid icon.
      itemTypePriorities[(int)StorageItemType.Document] = 6;
      // Unsupported document types -- always need to be demoted below all others since they don't provide THE way to open the file.
      itemTypePriorities[(int)StorageItemType.Unknown] = 7;
    }

    /// <summary>
    /// Each Convert call on locationsConverter builds its own tree, so the two path helpers get
    /// separate trees for the same document.
    /// </summary>
    public List<RecentLocationStorageInfo> Convert(ListViewResponse response, params object[] convertParams)
    {
      return response
        .Results
        .Select(
          documentModel =>
            new RecentLocationStorageInfo(
              documentModel.EnvId.TrimEnvelopeId(),
              documentModel.DocId,
              documentModel.Attributes?.Name,
              (int)StorageItemInfo.TranslateItemTypeFromExtension(documentModel.Attributes?.Ext),
              GetLocationPathFromTree(locationsConverter.Convert(documentModel)),
              null,
              true,
              GetLocationPathCollection(locationsConverter.Convert(documentModel), documentModel)))
        .ToList();
    }

    /// <summary>
    /// Follows one child per level and joins names with backslashes, e.g. "Repo\Cabinet\Folder". A
    /// null tree gives an empty string.
    /// </summary>
    private string GetLocationPathFromTree(LocationsTree tree)
    {
      var sb = new StringBuilder(tree?.Name);
      for (var item = GetChild(tree); item != null; item = GetChild(item))
      {
        sb.Append("\\");
        sb.Append(item.Name);
      }

      return sb.ToString();
    }

    private List<NdPathItem> GetLocationPathCollection(LocationsTree tree, DocumentModel documentModel)
    {
      var storageStructure = new List<NdPathItem>();
      NdPathItem pathItem;

      // Initial call - we need to add first item into initial structure.
      pathItem = ToPathItem(tree);
      storageStructure.Add(pathItem);
      for (var item = GetChild(tree, tree.HasValidPath); item != null; item = GetChild(item, tree.HasValidPath))
      {
        pathItem = ToPathItem(item);
        storageStructure.Add(pathItem);
      }

      // Appends the document itself as the last path item, unless the last item already carries
      // its id or has a blank id.
      if (!string.IsNullOrWhiteSpace(pathItem.Id) 
          && !string.Equals(pathItem.Id, documentModel.EnvId.TrimEnvelopeId()))
      {
        storageStructure.Add(new NdPathItem(
          new StorageItemInfo
          {
            Id = documentModel.EnvId.TrimEnvelopeId(),
            Name = documentModel.Attributes?.Name,
            ItemType = StorageItemInfo.TranslateItemTypeFromExtension(documentModel.Attributes?.Ext)
          }));
      }

      return storageStructure;
    }

    private NdPathItem ToPathItem(LocationsTree treeItem)
    {
      var storageItemInfo = new StorageItemInfo
      {
        Id = treeItem.Id,
        Name = treeItem.Name,
        ItemType = treeItem.Type
      };

      return new NdPathItem(storageItemInfo);
    }

    /// <summary>
    /// A single child is returned as is. With several children, the one with the lowest priority
    /// value wins, and ties keep the earlier child because of the strict "&lt;". With
    /// searchForValidPath, only children with HasValidPath count, and null is returned when none
    /// qualify, which ends the walk.
    /// </summary>
    private LocationsTree GetChild(LocationsTree tree, bool searchForValidPath = false)
    {
      if (tree?.ChildItems?.Count > 1)
      {
        return tree.ChildItems.Aggregate(
          (LocationsTree)null,
          (curMin, child) => (!searchForValidPath || child.HasValidPath) && (curMin == null || (itemTypePriorities[(int)child.Type] < itemTypePriorities[(int)curMin.Type])) ? child : curMin);
      }

      return tree?.ChildItems?.FirstOrDefault();
    }
  }
}
