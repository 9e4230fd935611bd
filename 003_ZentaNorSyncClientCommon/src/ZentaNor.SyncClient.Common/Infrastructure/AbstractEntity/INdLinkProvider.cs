/*
 * Declares link strings. Help, feedback and support links are fixed properties. Methods build
 * links for one item, for several items, for an item preview, for the product itself and for
 * recent documents.
 */
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdLinkProvider
    {
        string GetGoToHelpLink { get; }

        string GetGoToFeedbackLink { get; }

        string GetGoToSupportLink { get; }

        string GetItemLink(string itemIdentifier);

        string GetLinkForMultipleItems(IEnumerable<string> itemIdentifiers);

        string GetItemPreviewLink(string itemIdentifier);

        string GetZentaNorLink();

        string GetRecentDocumentsLink();
    }
}
