using System.Windows.Forms;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// The Windows clipboard (the caller gives the single-threaded apartment it needs)
    /// </summary>
    public class ClipboardWrapper : IClipboardWrapper
    {
        public void SetText(string text)
        {
            // Clipboard.SetText throws on a null or empty string, and when called off an STA
            // thread.
            Clipboard.SetText(text);
        }
    }
}
