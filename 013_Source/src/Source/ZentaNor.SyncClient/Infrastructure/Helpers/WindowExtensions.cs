using System.Windows;

namespace ZentaNor.SyncClient.Infrastructure.Helpers
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Brings the window to the foreground, trying again when Windows refuses to activate it (at most the given times).
        /// </summary>
        public static bool Activate(this Window window, int retryCount)
        {
            for (var attempt = 0; attempt < retryCount; attempt++)
            {
                if (window.Activate())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
