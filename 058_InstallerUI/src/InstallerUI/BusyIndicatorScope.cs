/*
 * Sets the application's busy message and flag on creation and resets both on Dispose, so a using
 * block marks off one busy period.
 */
using System;

namespace ZentaNor.LDService.InstallerUI
{
    /// <summary>
    /// Shows the installer busy, with its message, until disposed.
    /// </summary>
    public sealed class BusyIndicatorScope : IDisposable
    {
        private readonly ServiceBootstrapperApplication application;

        public BusyIndicatorScope(ServiceBootstrapperApplication application, string busyContent)
        {
            this.application = application;
            application.BusyContent = busyContent;
            application.IsBusy = true;
        }

        public void Dispose()
        {
            application.IsBusy = false;
            application.BusyContent = null;
        }
    }
}
