/*
 * Range check for port numbers: 1 through 65535 pass, so 0, negatives and 65536 fail.
 */
namespace ZentaNor.LDService.InstallerUI.Helpers
{
    public static class ValidationHelper
    {
        #region Values

        /// <summary>
        /// Validate port is valid
        /// </summary>
        public static bool ValidatePort(int port)
        {
            return port > 0 && port < 65536;
        }

        #endregion
    }
}
