/*
 * Event data carrying the finished upload's result, settable after construction.
 */
using ZentaNor.DocumentUploader.Contracts.Enumerations;

namespace ZentaNor.DocumentUploader.Contracts.Models
{
    public class UploadFinishedEventArgs
    {
        public UploadResult UploadResult { get; set; }
    }
}
