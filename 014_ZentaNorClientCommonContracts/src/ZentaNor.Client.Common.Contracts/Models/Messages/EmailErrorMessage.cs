/*
 * Wraps an UploadErrorModel that is set once in the constructor. The private setter keeps it fixed
 * for outside callers.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class EmailErrorMessage
    {
        public EmailErrorMessage(UploadErrorModel uploadErrorModel)
        {
            this.UploadErrorModel = uploadErrorModel;
        }

        public UploadErrorModel UploadErrorModel { get; private set; }
    }
}
