/*
 * Adds update-package queries and installer download to every LorsaZaServiceAdapter operation by
 * inheriting that class. The new calls go through the same CallServiceWithResult helper.
 */
namespace ZentaNor.LorsaZa.AddIn.Dal.ServiceAdapters
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using ZentaNor.LorsaZa.AddIn.Dal.LorsaZaService;
    using ZentaNor.LorsaZa.Common.Infrastructure;
    using ZentaNor.LorsaZa.Common.Interfaces;
    using ZentaNor.Rest.Client.DTO;

    public class UpdateServiceAdapter : LorsaZaServiceAdapter, IUpdateApiProvider
    {
        public async Task<RequestResult<List<InstallerPackageInfo>>> GetVersionsForUpdateAsync(string url)
        {
            return await this.CallServiceWithResult(x => x.GetVersionsForUpdateAsync(url));
        }

        public async Task<RequestResult<string>> DownloadInstallerAsync(string url, string fileName)
        {
            // The url and fileName strings reach the service operation unchanged, and the string
            // it returns is passed back unchecked.
            return await this.CallServiceWithResult(x => x.DownloadInstallerAsync(url, fileName));
        }
    }
}
