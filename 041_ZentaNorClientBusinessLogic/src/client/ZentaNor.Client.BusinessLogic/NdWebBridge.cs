using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Links into the ZentaNor web application of the current host
    /// </summary>
    public class NdWebBridge : INdWebBridge
    {
        private const int MaxUrlLength = 2048;

        private readonly IHostSettings hostSettings;

        public NdWebBridge(IHostSettings hostSettings)
        {
            this.hostSettings = hostSettings;
        }

        /// <returns>The web search of the identifiers, and whether all of them fit into its url (else the first ones that fit)</returns>
        public Tuple<string, bool> SearchDocumentsByIdentifiersUrl(IEnumerable<string> identifiers)
        {
            var combinedIdentifiers = new List<string>();
            foreach (var identifier in identifiers)
            {
                combinedIdentifiers.Add(identifier);
                if (DocumentLinkHelper.GetFilterLink(combinedIdentifiers, hostSettings.Host).Length > MaxUrlLength)
                {
                    combinedIdentifiers.RemoveAt(combinedIdentifiers.Count - 1);
                    return Tuple.Create(DocumentLinkHelper.GetFilterLink(combinedIdentifiers, hostSettings.Host), false);
                }
            }

            return Tuple.Create(DocumentLinkHelper.GetFilterLink(combinedIdentifiers, hostSettings.Host), true);
        }
    }
}
