/*
 * Two settable switches for the browser extension: delete on success, and pop up after a download.
 */
namespace ZentaNor.NdClick.Contracts.Models
{
    public class ChromeExtensionOptions
    {
        public bool DeleteOnSuccess { get; set; }

        public bool PopUpAfterDownload { get; set; }
    }
}
