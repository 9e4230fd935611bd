/*
 * Builds the default navigation location as the backslash-joined Ids from the tree root down to a
 * directory, and also splits such a path back into Ids. Saving that location and fetching
 * navigation settings both wrap adapter calls, so exceptions go to the logger and are not thrown.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class NavigationSettingsHelper
    {
        private const string PATH_SEPARATOR = "\\";

        public static void SaveNavigationLocation(ItemViewModel populatedDirectory,
                                                  INdFileExplorerAdapter ndFileExplorerAdapter,
                                                  IExceptionLogger exceptionLogger)
        {
            try
            {
                // Any exception from building the path or from the adapter is logged and
                // swallowed, in which case nothing is saved.
                var location = GetLocationPath(populatedDirectory);
                ndFileExplorerAdapter.SetDefaultNavigationLocation(location);
            }
            catch (System.Exception ex)
            {
                exceptionLogger.Handle(ex);
            }
        }

        public static string GetLocationPath(ItemViewModel location)
        {
            var items = new List<ItemViewModel>();
            // Follows Parent links from the given node up to the root, then reverses the list so
            // the path reads root first.
            for (var item = location; item != null; item = item.Parent)
            {
                items.Add(item);
            }
            items.Reverse();

            // Cuts the path at the first search node, dropping that node and everything below it.
            // Example: Repo, Search, Folder gives just Repo's Id.
            var searchItem = items.FirstOrDefault(i => i is SearchItemViewModel);
            if (searchItem != null)
            {
                var searchIndex = items.IndexOf(searchItem);
                items = items.Take(searchIndex).ToList();
            }

            // A null location gives an empty list and so an empty string.
            return string.Join(PATH_SEPARATOR, items.Select(i => i.Id));
        }

        public static List<string> GetNavigationLocationPath(string locationPath)
        {
            // Reverses GetLocationPath: null in gives null out, and an empty string gives a list
            // with one empty entry.
            return locationPath?.Split(PATH_SEPARATOR.ToCharArray()).ToList();
        }

        public static NavigationSettings GetNavigationSettings(IEchoingServiceAdapter adapter, IExceptionLogger exceptionLogger)
        {
            try
            {
                return adapter.GetNavigationSettings();
            }
            catch (System.Exception ex)
            {
                exceptionLogger.Handle(ex);
            }

            // When the call fails, callers get default-constructed settings rather than null.
            return new NavigationSettings();
        }
    }
}
