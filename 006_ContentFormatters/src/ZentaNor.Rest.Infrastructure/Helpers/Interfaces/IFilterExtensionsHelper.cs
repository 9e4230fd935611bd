using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.Enums;

namespace ZentaNor.Rest.Infrastructure.Helpers.Interfaces
{
    /// <summary>
    /// An empty result with IncludeOnly means no extension filter applies.
    /// </summary>
    public interface IFilterExtensionsHelper
    {
        /// <summary>Extensions a V2 container list is filtered by, from a comma separated list of document extensions.</summary>
        IList<string> GetExtensionsFilter(string documentTypeFilter, ExtensionsFilterMode filterMode, out FilterType filterType);
    }
}
