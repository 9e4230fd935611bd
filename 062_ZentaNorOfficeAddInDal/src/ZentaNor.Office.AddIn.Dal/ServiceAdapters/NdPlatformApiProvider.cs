/*
 * Forwards queries about storage containers, cabinets, repositories, workspaces, the current host
 * and document identity to the service client. It uses the inherited CallServiceWithResult helper,
 * with one lambda per method. Arguments are captured and passed on unchanged, and the awaited
 * helper value is returned as is, so the class holds no state and adds no validation.
 */
namespace ZentaNor.LorsaZa.AddIn.Dal.ServiceAdapters
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using ZentaNor.LorsaZa.AddIn.Dal.LorsaZaService;
    using ZentaNor.LorsaZa.Common.Infrastructure;
    using ZentaNor.LorsaZa.Common.Interfaces;
    using ZentaNor.LorsaZa.Common.Models;
    using HostInfo = ZentaNor.Client.Common.Contracts.Models.HostInfo;
    using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;

    public class NdPlatformApiProvider : LorsaZaServiceAdapterBase, INdPlatformApiProvider
    {
        public async Task<RequestResult<FilingLocation>> GetContainerInformationAsync(SelectionResult selection)
        {
            return await this.CallServiceWithResult(x => x.GetContainerInformationAsync(selection));
        }

        public async Task<RequestResult<List<StorageItemInfo>>> GetCabinetsAsync()
        {
            return await this.CallServiceWithResult(x => x.GetCabinetsAsync());
        }

        public async Task<RequestResult<List<StorageItemInfo>>> GetRepositoriesAsync()
        {
            return await this.CallServiceWithResult(x => x.GetRepositoriesAsync());
        }

        public async Task<HostInfo> GetCurrentHostInfoAsync()
        {
            // This returns HostInfo directly rather than a RequestResult, so its outcome is not
            // wrapped at this layer.
            return await this.CallServiceWithResult(x => x.GetCurrentHostInfoAsync());
        }

        public async Task<RequestResult<List<FilingLocation>>> GetChildrenForContainerAsync(FilingLocation parentLocation)
        {
            // The parent object is passed by reference to the service operation without any null
            // or content check.
            return await this.CallServiceWithResult(x => x.GetChildrenForContainerAsync(parentLocation));
        }

        public async Task<RequestResult<string>> GetFolderAncestryPathAsync(string envelopeId)
        {
            return await this.CallServiceWithResult(x => x.GetFolderAncestryPathAsync(envelopeId));
        }

        public async Task<RequestResult<CachedWorkspacesInfo>> GetFavoriteWorkspacesAsync(
            string cabinetId,
            bool needLatestData)
        {
            // The needLatestData flag is forwarded untouched, so any choice between cached and
            // fresh data is made by the service operation, not here.
            return await this.CallServiceWithResult(x => x.GetFavoriteWorkspacesAsync(cabinetId, needLatestData));
        }

        public async Task<RequestResult<CachedWorkspacesInfo>> GetRecentWorkspacesAsync(
            string cabinetId,
            bool needLatestData)
        {
            return await this.CallServiceWithResult(x => x.GetRecentWorkspacesAsync(cabinetId, needLatestData));
        }

        public async Task<RequestResult<string>> GetLatestDocumentIdAsync(string internetMessageId)
        {
            return await this.CallServiceWithResult(x => x.GetLatestDocumentIdAsync(internetMessageId));
        }
    }
}
