using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Rest.Infrastructure
{
    /// <summary>Reads the list of installer packages from the update host and downloads a package.</summary>
    public class InstallerPackageAdapter : IInstallerPackageAdapter
    {
        private readonly Uri versionsUri;
        private readonly IWebProxy proxy;

        /// <param name="url">Path and query of the list of packages on the host.</param>
        /// <param name="host">Update host (name and port).</param>
        /// <param name="proxy">Proxy to go through; none when null.</param>
        public InstallerPackageAdapter(string url, string host, IWebProxy proxy)
        {
            // The scheme is always HTTPS. url is resolved against the host root, so an absolute
            // url replaces the host.
            versionsUri = new Uri(new Uri(Uri.UriSchemeHttps + Uri.SchemeDelimiter + host), url);
            this.proxy = proxy;
        }

        public InstallerPackageInfo[] GetVersions()
        {
            using (var client = CreateClient())
            {
                // GetStringAsync throws on a non-success status.
                var content = client.GetStringAsync(versionsUri).ConfigureAwait(false).GetAwaiter().GetResult();
                return JsonConvert.DeserializeObject<InstallerPackageInfo[]>(content);
            }
        }

        public void Download(InstallerPackageInfo installerPackageInfo, string fileName)
        {
            // The package Url is resolved against the list's address, e.g. list
            // "/updates/list.json" and Url "pkg.msi" give "/updates/pkg.msi".
            using (var client = CreateClient())
            using (var response = client.GetAsync(new Uri(versionsUri, installerPackageInfo.Url), HttpCompletionOption.ResponseHeadersRead)
                .ConfigureAwait(false).GetAwaiter().GetResult())
            {
                // This throws before the file is created, so a failed download leaves no file.
                response.EnsureSuccessStatusCode();
                // An existing file of that name is overwritten.
                using (var file = File.Create(fileName))
                {
                    response.Content.CopyToAsync(file).ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }
        }

        private HttpClient CreateClient()
        {
            // A new client is created per call and disposed by the caller.
            return new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null });
        }
    }
}
