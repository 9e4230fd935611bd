namespace ZentaNor.Client.Common.Infrastructure
{
    using System;

    /// <summary>
    /// Defines prototype for mouse hook procedure.
    /// </summary>
    /// <param name="nCode">Request origin code.</param>
    /// <param name="wParam">Message payload.</param>
    /// <param name="lParam">Additional message info.</param>
    /// <returns>Result of hook procedure.</returns>
    public delegate Int32 MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam);
}
