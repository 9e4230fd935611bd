/*
 * Builds a repository, cabinet and container tree from a document's locations. It uses only the
 * first repository and the first cabinet, and returns null when either one is missing. Each
 * container's ancestor chain is walked top-down through AddItem, which reuses nodes by id from a
 * shared cache, so containers with common ancestors share branches. Ancestors on a chain that ends
 * in an added container are flagged HasValidPath.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Models.V2;
using ContainerModelType = ZentaNor.Rest.Contracts.Enums.V2.ContainerType;

namespace ZentaNor.Client.BusinessLogic.Converters
{
  public class LocationsTreeConverter : IResponseConverter<LocationsTree, DocumentModel>
  {
    public LocationsTree Convert(DocumentModel response, params object[] convertParams)
    {
      LocationsTree result = null;
      var invalidContainers = new List<LocationsTree>();
      if(response.Locations != null)
      {
        var repository = response.Locations.Repositories.FirstOrDefault();
        var cabinet = response.Locations.Cabinets.FirstOrDefault();
        if(repository != null && cabinet != null)
        {
          var tree = new LocationsTree
          {
            Id = cabinet.Guid,
            Name = cabinet.Name,
            Type = StorageItemType.Cabinet,
            ChildItems = []
          };
          result = new LocationsTree
          {
            Id = repository.Guid,
            Name = repository.Name,
            Type = StorageItemType.Repository,
            ChildItems = [tree]
          };

          // Set after the repository node exists, because the cabinet's parent path is built from
          // it.
          tree.ParentPath = result.GetPath();
          // The cache is seeded with the repository and cabinet, so an ancestor carrying either id
          // returns that existing node instead of a duplicate.
          var cachedItems = new Dictionary<string, LocationsTree> { { result.Id, result }, { tree.Id, tree } };
          if (response.Locations.Containers != null)
          {
            foreach (var container in response.Locations.Containers)
            {
              var parent = tree;
              if (container.Ancestors?.Any() == true)
              {
                foreach (var ancestor in container.Ancestors)
                {
                  parent = AddItem(ancestor, parent, cachedItems);
                  invalidContainers.Add(parent);

                  // The walk stops at the first unavailable ancestor. The check below then leaves
                  // out the container itself.
                  if(ancestor.Type == ContainerModelType.Unavailable)
                    break;
                }
              }

              if(parent.Type != StorageItemType.Unavailable)
              {
                AddItem(container, parent, cachedItems);
                // The list is reversed so marking runs from the nearest ancestor upward. The first
                // node that is already valid ends the loop, because everything above it was marked
                // earlier. For example, A under F1/F2 marks F2 and then F1. B under F1/F3 then
                // marks F3 and stops at F1.
                invalidContainers.Reverse();
                foreach(var invalidContainer in invalidContainers)
                {
                  if(invalidContainer.HasValidPath)
                    break;
                  invalidContainer.HasValidPath = true;
                }
              }
              invalidContainers.Clear();
            }
          }
        }
      }

      return result;
    }

    private LocationsTree AddItem(BasicContainerInformation container, LocationsTree parent, Dictionary<string, LocationsTree> cache)
    {
      LocationsTree result;
      var id = container.Id?.Replace("/", ":");
      // Unavailable nodes are never cached, so each one becomes its own child with the placeholder
      // caption. Other ids, with slashes changed to colons, are looked up first. A cached node is
      // returned as it is and stays under its first parent.
      if(container.Type == ContainerModelType.Unavailable)
      {
        result = new LocationsTree
        {
          Id = id,
          Name = Resources.NavigationUnavailableCaption,
          Type = container.Type.ToStorageItemType(),
          ParentPath = parent.GetPath()
        };
        parent.ChildItems ??= [];

        parent.ChildItems.Add(result);
      }
      else if (!cache.TryGetValue(id, out result))
      {
        result = new LocationsTree
        {
          Id = id,
          Name = container.Name,
          Type = container.Type.ToStorageItemType(),
          ParentPath = parent.GetPath()
        };
        cache.Add(id, result);
        parent.ChildItems ??= [];

        parent.ChildItems.Add(result);
      }

      return result;
    }
  }
}
