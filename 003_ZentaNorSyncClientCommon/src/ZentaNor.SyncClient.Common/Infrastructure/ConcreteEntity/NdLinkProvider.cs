/*
 * Builds browser links into the web application. Help, feedback and support links are fixed, and
 * item and search links use the host currently selected. Home and recent-documents links use the
 * current host only when it is a production host, and otherwise the first configured host. Every
 * generated link uses https on the bare host name, with the path and query set per link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdLinkProvider : INdLinkProvider
    {
        private const string HelpLink = "https://vault.dms.example/neWeb2/helpRedirect.aspx?topic=ndSync";
        private const string FeedbackLink = "https://vault.dms.example/neWeb2/helpRedirect.aspx?topic=ndideabank";
        private const string SupportLink = "https://support.dms.example/hc/en-us/requests/new";
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IHostInfoChecker hostInfoChecker;

        public NdLinkProvider(IHostSettingsProvider hostSettingsProvider, IHostInfoChecker hostInfoChecker)
        {
            this.hostSettingsProvider = hostSettingsProvider;
            this.hostInfoChecker = hostInfoChecker;
        }

        public string GetGoToHelpLink => HelpLink;

        public string GetGoToFeedbackLink => FeedbackLink;
        public string GetGoToSupportLink => SupportLink;

        public string GetItemLink(string itemIdentifier)
        {
            return BuildLinkForCurrentHost(
                "/neWeb2/goId.aspx",
                "Id=" + itemIdentifier);
        }

        /// <summary>
        /// Joins the ids with spaces into one search criterion, so ids A and B give =999(A B). The
        /// criterion is escaped because it contains spaces and parentheses.
        /// </summary>
        public string GetLinkForMultipleItems(IEnumerable<string> itemIdentifiers)
        {
            var criteria = "=999(" + string.Join(" ", itemIdentifiers) + ")";
            return BuildLinkForCurrentHost(
                "/neWeb2/searchEntry.aspx",
                "criteria=" + Uri.EscapeDataString(criteria));
        }

        public string GetItemPreviewLink(string itemIdentifier)
        {
            // Has the same target as GetItemLink, with open=Y added.
            return BuildLinkForCurrentHost(
                "/neWeb2/goId.aspx",
                "Id=" + itemIdentifier + "&open=Y");
        }

        public string GetZentaNorLink() => GetZentaNorUri().Uri.ToString();

        public string GetRecentDocumentsLink()
        {
            var builder = GetZentaNorUri();
            builder.Path = "neWeb2/worklist.aspx";
            builder.Query = "list=accessed";
            return builder.Uri.ToString();
        }

        /// <summary>
        /// Falls back to the first entry of HostSettings for a non-production host; First throws
        /// InvalidOperationException if that list is empty.
        /// </summary>
        private UriBuilder GetZentaNorUri()
        {
            HostInfo currentHostInfo = hostSettingsProvider.GetCurrentSettings();
            currentHostInfo = hostInfoChecker.IsProductionHost(currentHostInfo)
                ? currentHostInfo
                : hostSettingsProvider.HostSettings.First();

            return GetUriBuilder(currentHostInfo.Name);
        }

        /// <summary>
        /// Unlike GetZentaNorUri, this always uses the current host, whether production or not.
        /// </summary>
        private string BuildLinkForCurrentHost(string path, string query)
        {
            var currentHostName = hostSettingsProvider.GetCurrentSettings().Name;
            var uairBuilder = GetUriBuilder(currentHostName);
            uairBuilder.Path = path;
            uairBuilder.Query = query;
            return uairBuilder.ToString();
        }

        /// <summary>
        /// No port is set, so the default https port applies and no port appears in the link.
        /// </summary>
        private UriBuilder GetUriBuilder(string currentHostName) =>
            new UriBuilder
            {
                Host = currentHostName,
                Scheme = Uri.UriSchemeHttps,
            };
    }
}
