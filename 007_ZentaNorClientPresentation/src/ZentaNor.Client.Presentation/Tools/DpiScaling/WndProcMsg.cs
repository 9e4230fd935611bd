namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    /// <summary>
    /// The window messages the DPI scaling listens to.
    /// </summary>
    public enum WndProcMsg
    {
        WM_DPICHANGED = 0x02E0
    }
}
