/*
 * The outcome of one file upload: the file path, the operation result and an error message, all
 * settable.
 */
using ZentaNor.NdClick.Contracts.Enums;

namespace ZentaNor.NdClick.Contracts.Models
{
    public class FileUploadingResult
    {
        public string FilePath { get; set; }

        public FileUploadingOperationResult FileUploadingOperationResult { get; set; }

        public string ErrorMessage { get; set; }
    }
}
