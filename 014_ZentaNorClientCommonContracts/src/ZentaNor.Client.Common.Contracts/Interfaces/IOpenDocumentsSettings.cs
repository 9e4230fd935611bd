/*
 * Settings contract with read-write flags for starting Excel, Word or Visio before a download,
 * plus the document open method.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOpenDocumentsSettings : IBaseSettings
    {
        bool StartExcelBeforeDownload { get; set; }
        bool StartWordBeforeDownload { get; set; }
        bool StartVisioBeforeDownload { get; set; }

        DocumentOpenMethod DocumentOpenMethod
        {
            get;
            set;
        }
    }
}
