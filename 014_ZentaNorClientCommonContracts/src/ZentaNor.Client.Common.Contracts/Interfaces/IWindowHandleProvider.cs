using System;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Contains methods to return windows handles that can be passed into Win32 API methods like MessageBox.
    /// </summary>
    public interface IWindowHandleProvider
    {
        /// <summary>
        /// Gets the windows handle of tthe main window of the application
        /// </summary>
        IntPtr GetMainWindowHandle();
    }
}
