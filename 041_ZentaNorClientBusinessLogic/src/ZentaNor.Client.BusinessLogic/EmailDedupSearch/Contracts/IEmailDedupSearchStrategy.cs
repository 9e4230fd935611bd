/*
 * Declares a contract for searching one directory of a cabinet for duplicates of an email. The
 * search is described by its email search data, profile attributes and parent workspace.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.Client.BusinessLogic.EmailDedupSearch
{
    public interface IEmailDedupSearchStrategy
    {
        /// <summary>
        /// operationId defaults to null, so callers may omit it. The outcome comes back wrapped in
        /// an OperationResult rather than returned bare.
        /// </summary>
        OperationResult<DuplicationSearchResult> SearchDuplicates(
            string cabinetId,
            StorageItemType directoryType,
            string directoryId,
            EmailDuplicateSearchData emailDuplicateSearchData,
            List<ProfileAttribute> profileAttributes,
            string parentWorkspaceId,
            string operationId = null);
    }
}
