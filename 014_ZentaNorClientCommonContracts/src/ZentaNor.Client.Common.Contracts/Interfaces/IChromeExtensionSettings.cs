/*
 * Two read-only flags for browser extension download handling.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IChromeExtensionSettings
    {
        bool BrowserExtensionDeleteOnSuccess { get; }
        bool BrowserExtensionPopUpAfterDownload { get; }
    }
}
