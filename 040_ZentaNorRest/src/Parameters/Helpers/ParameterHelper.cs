/*
 * Builds the query parameters for two common requests. The first names a single document to fetch
 * as a file. The second is an extension filter that joins document and container extensions into
 * one OR chain, and it returns null when nothing would be filtered.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.Infrastructure.netfx.System;

namespace ZentaNor.Rest.V1.Parameters.Helpers
{
    public class ParameterHelper : IParameterHelper
    {
        /// <summary>
        /// Returns two parameters in a fixed order: action=file, then item carrying the given id.
        /// Guard.NotNullOrEmpty checks the id before anything is created.
        /// </summary>
        public IEnumerable<IRequestParameter<string>> GetFileDocumentParameters(string documentId)
        {
            Guard.NotNullOrEmpty(() => documentId, documentId);
            return new List<IRequestParameter<string>>
            {
                new ActionParameter(ActionParameter.FileAction),
                new RequestParameter<string>("item", documentId, false)
            };
        }

        public FilterParameter GetExtensionsFilter(string documentExtensions, 
            IEnumerable<string> containerExtensions, bool foldersOnly, bool addNdContainerExtensionsToFilter = true)
        {
            // create filter parameter based on provided extensions, container extensions
            var filter = new FilterParameter();
            if (!foldersOnly && !string.IsNullOrWhiteSpace(documentExtensions))
            {
                // The string is split on commas only, so "doc, pdf" yields the terms "doc" and "
                // pdf", each formatted as given.
                var extensions = documentExtensions.Split(',');
                foreach (var extension in extensions)
                {
                    filter.AppendOrExpression(FilterParameter.ExtensionExpression, extension);
                }
            }
            // Container extensions are added when foldersOnly is set or document extensions were
            // given. With foldersOnly false and no document extensions, both blocks are skipped
            // and the method returns null.
            if ((foldersOnly || !string.IsNullOrWhiteSpace(documentExtensions)) && addNdContainerExtensionsToFilter
                && containerExtensions != null)
            {
                foreach (var extension in containerExtensions)
                {
                    filter.AppendOrExpression(FilterParameter.ExtensionExpression, extension);
                }
            }
            // Example: "doc,pdf", foldersOnly false, containers ["ndfld"] gives "extension eq doc
            // or extension eq pdf or extension eq ndfld".
            return !string.IsNullOrWhiteSpace(filter.Value) ? filter : null;
        }
    }
}
