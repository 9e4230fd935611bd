/*
 * Turns a comma or semicolon separated list of document extensions into the list a container query
 * filters by, adding container extensions depending on the mode.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.Enums;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;
using ZentaNor.Rest.V1.Parameters;

namespace ZentaNor.Rest.Infrastructure.Helpers
{
    public class FilterExtensionsHelper : IFilterExtensionsHelper
    {
        public IList<string> GetExtensionsFilter(string documentTypeFilter, ExtensionsFilterMode filterMode, out FilterType filterType)
        {
            // Every branch returns IncludeOnly.
            filterType = FilterType.IncludeOnly;
            // Example: " .pdf; docx,," gives ["pdf", "docx"]; null input gives an empty list.
            var extensions = (documentTypeFilter ?? string.Empty)
                .Split(',', ';')
                .Select(extension => extension.Trim().TrimStart('.'))
                .Where(extension => extension.Length > 0)
                .ToList();

            switch (filterMode)
            {
                case ExtensionsFilterMode.FoldersOnly:
                    // The given extensions are ignored in this mode.
                    return FilterParameter.ContainerExtensions.ToList();
                case ExtensionsFilterMode.ShowAllData:
                    return extensions;
                case ExtensionsFilterMode.ExcludeDocVersions:
                    // An empty extension list is returned as is, without containers, so no type
                    // filter is applied.
                    return extensions.Any() ? extensions.Concat(FilterParameter.SavedSearchContainerExtensions).ToList() : extensions;
                default:
                    return extensions.Any() ? extensions.Concat(FilterParameter.ContainerExtensions).ToList() : extensions;
            }
        }
    }
}
