/*
 * Configures HTTP clients for document import REST calls. Each client gets a base address built
 * from the current host's name and a user agent taken from the REST client configuration. One
 * changes id, shared by all instances, is returned from both UpdateClient and GetChangesId.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Contexts;
using ZentaNor.Contexts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Client.DocumentImport
{
    public class DocumentImportRestApiContext : Context, IRestApiContext
    {
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IProgressTracker progressTracker;
        private readonly IRestClientConfiguration restClientConfiguration;
        private static readonly string ChangesId = Guid.NewGuid().ToString();

        public DocumentImportRestApiContext(
            IContextManager<IRestApiContext> restApiContextManager,
            IHostSettingsProvider hostSettingsProvider,
            IProgressTracker progressTracker,
            IRestClientConfiguration restClientConfiguration)
            : base(restApiContextManager)
        {
            this.hostSettingsProvider = hostSettingsProvider;
            this.progressTracker = progressTracker;
            this.restClientConfiguration = restClientConfiguration;
        }

        public string UpdateClient(HttpClient client)
        {
            client.BaseAddress = new Uri(string.Format(
                restClientConfiguration.HostUriFormat,
                hostSettingsProvider.GetCurrentSettings().Name));
            // Clearing first keeps a reused client from gaining one more user agent entry per
            // call.
            client.DefaultRequestHeaders.UserAgent.Clear();
            client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(
                restClientConfiguration.ProductName,
                restClientConfiguration.ProductVersion));
            return ChangesId;
        }

        public IProgressTracker GetProgressTracker() => progressTracker;

        public string GetChangesId() => ChangesId;
    }
}
