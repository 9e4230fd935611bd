/*
 * Asks about stopping ongoing uploads; the nullable bool result allows a third outcome.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface INotifyAboutOngoingUploads
    {
        bool? ConfirmStopUploadingDocuments(bool isTopmost);
    }
}
