/*
 * Gives the add-in its filing operations by sending each one through CallServiceWithResult, a
 * helper inherited from the base class. Each method builds a lambda that calls the matching
 * operation on the helper's argument x. Every method has the same shape: the lambda captures the
 * arguments and passes them on unchanged, and the awaited helper value becomes the method's
 * result. The class keeps no fields. Nothing in it makes one method depend on another being called
 * first.
 */
namespace ZentaNor.LorsaZa.AddIn.Dal.ServiceAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using ZentaNor.LorsaZa.AddIn.Dal.LorsaZaService;
    using ZentaNor.LorsaZa.Common.Infrastructure;
    using ZentaNor.LorsaZa.Common.Interfaces;
    using ZentaNor.LorsaZa.Common.Models;
    using ZentaNor.LorsaZa.Common.Models.ConversationFiling;
    using ZentaNor.LorsaZa.Common.Models.DbCollections;
    using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;

    /// <summary>
    /// UpdateServiceAdapter derives from this class, so any change here also changes what that
    /// adapter exposes.
    /// </summary>
    public class LorsaZaServiceAdapter : LorsaZaServiceAdapterBase, ILorsaZaServiceAdapter
    {
        public async Task<RequestResult<PredictedSearchData>> GetPredictedFilingLocationsAsync(
            FilingLocationsRequest request)
        {
            // Most operations are typed RequestResult<T>, but some below return a bare bool or
            // list. The awaited helper value must fit each declared return type, so nothing is
            // wrapped or unwrapped at this layer.
            return await this.CallServiceWithResult(x => x.GetPredictedFilingLocationsAsync(request));
        }

        public async Task<RequestResult<MessageByLocationsResponse>> GetFilingLocationsForMessageAsync(MessageByLocationsRequest request)
        {
            return await this.CallServiceWithResult(x => x.GetFilingLocationsForMessageAsync(request));
        }

        public async Task<RequestResult<FilingLocationsResponse>> GetQuickSearchLocationsAsync(
            QuickSearchLocationsRequest request)
        {
            return await this.CallServiceWithResult(x=>x.GetQuickSearchLocationsAsync(request));
        }

        public async Task<bool> FileItemsAsync(List<FilingData> filingDataCollection)
        {
            // The list reference goes to the service operation as is, so an empty or null
            // collection is not checked here.
            return await this.CallServiceWithResult(x => x.FileItemsAsync(filingDataCollection));
        }

        public async Task<List<FileItemResult>> GetFilingResultsByIdAsync(Guid id)
        {
            return await this.CallServiceWithResult(x => x.GetFilingResultsByIdAsync(id));
        }

        public async Task<RequestResult<string>> GetFullPathAsync(FullPathRequest fullPathRequest)
        {
            return await this.CallServiceWithResult(x => x.GetFullPathAsync(fullPathRequest));
        }

        public async Task<RequestResult<string>> GetFullPathFromCacheAsync(string envelopeId, string outlookAccount)
        {
            // This method takes two loose strings instead of a request object, and neither is
            // validated, so an empty envelopeId or outlookAccount reaches
            // GetFullPathFromCacheAsync unchanged.
            return await this.CallServiceWithResult(x => x.GetFullPathFromCacheAsync(envelopeId, outlookAccount));
        }

        public async Task<RequestResult<FilterConfiguration>> GetFilterConfigurationAsync(string cabinetId)
        {
            return await this.CallServiceWithResult(x => x.GetFilterConfigurationAsync(cabinetId));
        }

        public async Task<RequestResult<CabinetInfo>> GetUserCabinetInfoAsync()
        {
            return await this.CallServiceWithResult(x => x.GetUserCabinetInfoAsync());
        }

        public async Task<RequestResult<bool>> SaveCabinetInfoAsync(CabinetInfo cabinetInfo)
        {
            // The cabinetInfo object is handed over without checks, and the bool inside the
            // returned RequestResult comes wholly from the service operation.
            return await this.CallServiceWithResult(x => x.SaveCabinetInfoAsync(cabinetInfo));
        }

        public async Task<RequestResult<ConversationInfoResponseList>> GetConversationInfoAsync(
            ConversationInfoRequest request)
        {
            return await this.CallServiceWithResult(x => x.GetConversationInfoAsync(request));
        }

        public async Task<bool> ExcludeConversationFromConversationFilingAsync(
            FilingExclusionRequest request)
        {
            // The four exclusion methods all take a FilingExclusionRequest, and only the method
            // chosen decides which operation handles it. Passing a request to the wrong one is not
            // caught at this layer.
            return await this.CallServiceWithResult(x => x.ExcludeConversationFromConversationFilingAsync(request));
        }

        public async Task<bool> ExcludeMessageFromConversationFilingAsync(FilingExclusionRequest request)
        {
            return await this.CallServiceWithResult(x => x.ExcludeMessageFromConversationFilingAsync(request));
        }

        public async Task<bool> DeleteConversationFromConversationExclusionAsync(
            FilingExclusionRequest request)
        {
            return await this.CallServiceWithResult(x => x.DeleteConversationFromConversationExclusionAsync(request));
        }

        public async Task<bool> DeleteMessageFromConversationExclusionAsync(FilingExclusionRequest request)
        {
            return await this.CallServiceWithResult(x => x.DeleteMessageFromConversationExclusionAsync(request));
        }

        public async Task<RequestResult<LocationInfoResponse>> GetLocationInfoAsync(string envelopeId)
        {
            return await this.CallServiceWithResult(x => x.GetLocationInfoAsync(envelopeId));
        }

        /// <summary>
        /// The public name has no Async suffix, yet it forwards to LoadPinnedLocationsAsync and
        /// returns a task that callers must await like the others.
        /// </summary>
        public async Task<bool> LoadPinnedLocations(List<string> cabinetIds)
        {
            return await this.CallServiceWithResult(x=>x.LoadPinnedLocationsAsync(cabinetIds));
        }

        public async Task<RequestResult<bool>> HandlePinningRequest(PinRequest pinRequest)
        {
            // Like LoadPinnedLocations, this has no Async suffix but forwards to
            // HandlePinningRequestAsync. The pinRequest reaches it unchanged.
            return await this.CallServiceWithResult(x => x.HandlePinningRequestAsync(pinRequest));
        }
    }
}
