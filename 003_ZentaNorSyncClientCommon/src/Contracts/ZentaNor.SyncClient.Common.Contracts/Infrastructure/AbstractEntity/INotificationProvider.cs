/*
 * Declares info, warning and error balloon messages in two forms: one keyed by an item name, one
 * by an explicit title. Every method takes a suppressFurtherMessages flag that defaults to false,
 * so suppression happens only when a caller opts in.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INotificationProvider
    {
        void ShowInfoBalloonMessageForItem(string itemName, string balloonText, bool suppressFurtherMessages = false);
        void ShowWarningBalloonMessageForItem(string itemName, string balloonText, bool suppressFurtherMessages = false);
        void ShowErrorBalloonMessageForItem(string itemName, string balloonText, bool suppressFurtherMessages = false);
        void ShowInfoBalloonMessage(string balloonTitle, string balloonText, bool suppressFurtherMessages = false);
        void ShowWarningBalloonMessage(string balloonTitle, string balloonText, bool suppressFurtherMessages = false);
        void ShowErrorBalloonMessage(string balloonTitle, string balloonText, bool suppressFurtherMessages = false);
    }
}
