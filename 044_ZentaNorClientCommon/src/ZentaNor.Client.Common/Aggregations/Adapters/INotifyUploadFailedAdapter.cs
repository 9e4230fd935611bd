/*
 * Reports upload errors either as one UploadErrorModel or as a list pairing each LocationModel
 * with its DocumentError list.
 */
using ZentaNor.Client.Common.Models;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INotifyUploadFailedAdapter
    {
        void ShowUploadError(UploadErrorModel uploadErrorModel);

        void ShowUploadErrors(List<KeyValuePair<LocationModel, IList<DocumentError>>> uploadErrors);
    }
}
