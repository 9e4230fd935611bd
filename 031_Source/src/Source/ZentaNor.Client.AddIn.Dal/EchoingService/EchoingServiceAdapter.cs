/*
 * Exposes the extended document-links email operation as an awaitable call. Every argument goes
 * unchanged to the service client, which the base class creates, points at its address, and then
 * closes or aborts.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        /// <summary>
        /// The returned task completes when the service operation's task completes. A REST fault
        /// reaches the caller as an NdException.
        /// </summary>
        [SuppressMessage("Usage", "CC0022:Should dispose object", Justification = "No need")]
        public async Task CreateEmailWithDocumentLinksAsync(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject, List<string> recipients, string text,bool allowDownloadForSecuredLinks, System.DateTime? expirationDate)
            => await CallServiceAsync(client => client.CreateEmailWithDocumentsLinksExtendedAsync(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate)).ConfigureAwait(false);
    }
}
