/*
 * Event data carrying upload progress as a settable decimal percentage.
 */
namespace ZentaNor.DocumentUploader.Contracts.Models
{
    public class UploadProgressChangedEventArgs
    {
        public decimal ProgressPercentage { get; set; }
    }
}
