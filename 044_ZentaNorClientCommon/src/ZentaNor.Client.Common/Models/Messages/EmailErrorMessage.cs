/*
 * Message wrapping an UploadErrorModel, set once in the constructor and read-only afterward.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class EmailErrorMessage
    {
        public EmailErrorMessage(UploadErrorModel uploadErrorModel)
        {
            UploadErrorModel = uploadErrorModel;
        }

        public UploadErrorModel UploadErrorModel { get; private set; }
    }
}
