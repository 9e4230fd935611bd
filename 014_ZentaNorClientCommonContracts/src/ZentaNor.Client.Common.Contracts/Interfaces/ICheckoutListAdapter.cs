/*
 * Store of checked-out document records, each identified by document id, version number and user
 * id together.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICheckoutListAdapter
    {
        IEnumerable<CheckedOutDocInfo> GetAllOpened();
        CheckedOutDocInfo Add(string documentId, int documentVersion, string userId);
        /// <summary>
        /// Unlike Add, this also takes the read-only and close-state flags.
        /// </summary>
        CheckedOutDocInfo AddOrUpdate(string documentId, int documentVersion, string userId, bool setReadOnly, bool persistCloseState);
        CheckedOutDocInfo SetClosed(string documentId, int documentVersion, string userId, bool setClosed);
        bool HasOtherNonReadOnlyVersions(string documentId, string userId, int? exceptVersion = null);
        CheckedOutDocInfo Get(string documentId, int documentVersion, string userId);
        void Delete(string documentId, int documentVersion, string userId);
        /// <summary>
        /// Unlike Get, this lookup takes no version number, only the document and user ids.
        /// </summary>
        CheckedOutDocInfo GetFirstNonReadOnly(string documentId, string userId);

    }
}
