/*
 * Returns a bool answer to stopping ongoing uploads, passing isTopmost through.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface INotifyAboutOngoingUploads
    {
        bool ConfirmStopUploadingDocuments(bool isTopmost);
    }
}
