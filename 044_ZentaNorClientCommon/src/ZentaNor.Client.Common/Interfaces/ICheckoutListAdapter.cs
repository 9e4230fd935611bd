/*
 * Checkout-list contract in which each entry is addressed by document id, version number and user
 * id.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface ICheckoutListAdapter
    {
        IEnumerable<CheckedOutDocInfo> GetAllOpened();

        void Add(string documentId, int documentVersion, string userId);

        void AddOrUpdate(string documentId, int documentVersion, string userId, bool setReadOnly, bool persistCloseState);

        void SetClosed(string documentId, int documentVersion, string userId, bool setClosed);

        /// <summary>
        /// exceptVersion, when given, excludes that version from the check; when null, no version
        /// is excluded.
        /// </summary>
        bool HasOtherNonReadOnlyVersions(string documentId, string userId, int? exceptVersion = null);

        CheckedOutDocInfo Get(string documentId, int documentVersion, string userId);

        void Delete(string documentId, int documentVersion, string userId);

        CheckedOutDocInfo GetFirstNonReadOnly(string documentId, string userId);
    }
}
