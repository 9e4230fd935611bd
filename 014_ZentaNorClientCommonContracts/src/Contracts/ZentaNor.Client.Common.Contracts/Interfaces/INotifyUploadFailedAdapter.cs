/*
 * Contract for reporting upload failures: either one UploadErrorModel, or a list that pairs each
 * LocationModel with its document errors.
 */
using ZentaNor.Client.Common.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface INotifyUploadFailedAdapter
    {
        void ShowUploadError(UploadErrorModel uploadErrorModel);
        void ShowUploadErrors(List<KeyValuePair<LocationModel, IList<DocumentError>>> uploadErrors);
    }
}
