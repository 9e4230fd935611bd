/*
 * Exposes the add-in's stored records (filing data, filing history, the default cabinet id, email
 * extracts, Outlook item states and filing-exclusion sending items) through six provider
 * interfaces, all served by one class. Every method is a one-line forward to an operation of the
 * LorsaZa communication service through CallServiceWithResult, which opens a fresh client for that
 * single call and closes or aborts it afterwards. No method passes an operation id, so none of
 * these calls attach the cancellation endpoint behavior.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.AddIn.Dal.LorsaZaService;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.Common.Models.DbCollections;

namespace ZentaNor.LorsaZa.AddIn.Dal.ServiceAdapters
{

    /// <summary>
    /// Declares no fields, so registering it under several interfaces only changes which members a
    /// caller sees; the data itself lives behind the service.
    /// </summary>
    public class DataBaseAdapter : LorsaZaServiceAdapterBase, IFilingDataCollectionProvider,
        IFilingDataHistoryCollectionProvider,
        IDefaultCabinetProvider, IEmailExtractCollectionProvider, IOutlookItemsStateCollectionProvider, IFilingExclusionSendingItemCollectionProvider
    {

        public async Task<FilingData> GetFilingDataByIdAsync(Guid id)
        {
            // The explicit type argument pins TResult to FilingData, and whatever the service
            // returns is passed through unchanged.
            return await CallServiceWithResult<FilingData>(client => client.GetFilingDataByIdAsync(id));
        }

        public async  Task<FilingData> GetFilingDataByInternetMessageIdAsync(string internetMessageId)
        {
            return await CallServiceWithResult<FilingData>(client => client.GetFilingDataByInternetMessageIdAsync(internetMessageId));
        }

        public async Task<IEnumerable<FilingData>> GetAllFilingDataByInternetMessageIdAsync(string internetMessageId)
        {
            // The service hands back a List, which is returned as the IEnumerable the interface
            // asks for.
            return await CallServiceWithResult<List<FilingData>>(client => client.GetAllFilingDataByInternetMessageIdAsync(internetMessageId));
        }

        public async Task<IEnumerable<FilingData>> GetAllFilingDataAsync()
        {
            return await CallServiceWithResult<List<FilingData>>(client => client.GetAllFilingDataAsync());
        }

        public async Task<bool> AddOrUpdateFilingDataAsync(FilingData entity, string indexPropertyName = null)
        {
            // Forwards to the service's AddOrUpdateOutlookItemInfoToDbAsync operation, not one
            // named after filing data; indexPropertyName is passed as given, null by default.
            return await CallServiceWithResult(client => client.AddOrUpdateOutlookItemInfoToDbAsync(entity, indexPropertyName));
        }

        public async Task<bool> UpdateFilingDataAsync(FilingData entity, bool isSendAndFile = false)
        {
            // isSendAndFile defaults to false and is forwarded unchanged, and the returned bool is
            // the service's own result.
            return await CallServiceWithResult(client => client.UpdateFilingDataAsync(entity, isSendAndFile));
        }

        public async Task<bool> DeleteFilingDataAsync(Guid id)
        {
            return await CallServiceWithResult(client => client.DeleteFilingDataAsync(id));
        }

        public async Task<string> GetDefaultCabinetId()
        {
            // The async lambda awaits the service call, so its exceptions surface inside
            // CallServiceWithResult, where they are converted or rethrown; the plain lambdas used
            // by other methods end up the same way.
            return await CallServiceWithResult(async client => await client.GetDefaultCabinetIdAsync());
        }

        public async Task SetDefaultCabinetId(string cabinetId)
        {
            // Goes through the result-returning helper and discards the value the service reports,
            // so a caller only learns of failure through an exception.
            await CallServiceWithResult(async client => await client.SetDefaultCabinetIdAsync(cabinetId));
        }

        public async Task<FilingDataHistory> GetFilingDataHistoryByIdAsync(Guid id)
        {
            return await CallServiceWithResult(async client => await client.GetFilingDataHistoryByIdAsync(id));
        }

        public async Task<EmailExtract> GetEmailExtractByIdAsync(string id)
        {
            return await CallServiceWithResult(async client => await client.GetEmailExtractByIdAsync(id));
        }

        public async Task<bool> AddOrUpdateEmailExtractAsync(EmailExtract entity)
        {
            return await CallServiceWithResult(client => client.AddOrUpdateEmailExtractAsync(entity));
        }

        public async Task<OutlookItemState> GetOutlookItemStateByIdAsync(Guid id)
        {
            return await CallServiceWithResult(async client => await client.GetOutlookItemStateByIdAsync(id));
        }

        public async Task<bool> AddOrUpdateOutlookItemStateAsync(OutlookItemState entity)
        {
            return await CallServiceWithResult(client => client.AddOrUpdateOutlookItemStateAsync(entity));
        }

        public async Task<bool> RemoveOutlookItemStateAsync(Guid id)
        {
            return await CallServiceWithResult(async client => await client.RemoveOutlookItemStateAsync(id));
        }

        public async Task<ConversationFilingExclusionSendingItemData> GetFilingExclusionSendingItemDataByIdAsync(Guid id)
        {
            return await CallServiceWithResult(async client =>
                await client.GetFilingExclusionSendingItemDataByIdAsync(id));
        }

        public async Task<IEnumerable<ConversationFilingExclusionSendingItemData>> GetAllFilingExclusionSendingItemDataAsync()
        {
            // Unlike the filing-data lists, no type argument is given here, so TResult is inferred
            // from the service call's return type.
            return await CallServiceWithResult(async client =>
                await client.GetAllFilingExclusionSendingItemDataAsync());
        }

        public async Task<bool> AddOrUpdateFilingExclusionSendingItemDataAsync(ConversationFilingExclusionSendingItemData entity)
        {
            return await CallServiceWithResult(async client =>
                await client.AddOrUpdateFilingExclusionSendingItemDataAsync(entity));
        }

        public async Task<bool> DeleteFilingExclusionSendingItemDataByIdAsync(Guid id)
        {
            return await CallServiceWithResult(async client =>
                await client.DeleteFilingExclusionSendingItemDataByIdAsync(id));
        }

        public async Task<bool> DeleteAllFilingExclusionSendingItemDataAsync()
        {
            return await CallServiceWithResult(async client =>
                await client.DeleteAllFilingExclusionSendingItemDataAsync());
        }
    }
}
