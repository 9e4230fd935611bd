/*
 * Asks the OS once, at construction, for the current visual style name and records whether the
 * call succeeded and the name contains "aero" in any letter case.
 */
using ZentaNor.Client.Common.Infrastructure;
using System.Text;

namespace ZentaNor.Client.Presentation
{
    public class ThemeHelper
    {
        const string AERO = "aero";
        private readonly bool isAeroEnabled;
        public ThemeHelper()
        {
            StringBuilder currentTheme = new(260);
            int result = NativeMethods.GetCurrentThemeName(currentTheme, currentTheme.Capacity, null, 0, null, 0);

            this.isAeroEnabled = (result == 0 && currentTheme.ToString().ToLower().Contains(AERO));
        }
        public bool IsAeroEnabled { get { return isAeroEnabled; } }
    }
}
