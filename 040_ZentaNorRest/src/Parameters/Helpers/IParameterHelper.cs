using System.Collections.Generic;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Rest.V1.Parameters.Helpers
{
    public interface IParameterHelper
    {
        /// <summary>Body parameters that file a document into a container.</summary>
        IEnumerable<IRequestParameter<string>> GetFileDocumentParameters(string documentId);

        /// <summary>Filter by the given document extensions and container extensions; null when it filters nothing.</summary>
        FilterParameter GetExtensionsFilter(string documentExtensions, IEnumerable<string> containerExtensions,
            bool foldersOnly = false, bool addNdContainerExtensionsToFilter = true);
    }
}
