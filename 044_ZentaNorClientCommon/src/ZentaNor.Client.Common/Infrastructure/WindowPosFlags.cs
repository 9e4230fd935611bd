namespace ZentaNor.Client.Common.Infrastructure
{
    using System;

    /// <summary>
    ///     Window positioning flags.
    /// </summary>
    [Flags]
    public enum WindowPosFlags
    {
        /// <summary>
        ///     Retains the current size.
        /// </summary>
        SwpNosize = 0x0001,

        /// <summary>
        ///     Retains the current position.
        /// </summary>
        SwpNomove = 0x0002,

        /// <summary>
        ///     Retains the current Z order.
        /// </summary>
        SwpNozorder = 0x0004,

        /// <summary>
        ///     Does not redraw changes.
        /// </summary>
        SwpNoredraw = 0x0008,

        /// <summary>
        ///     Does not activate the window.
        /// </summary>
        SwpNoactivate = 0x0010,

        /// <summary>
        ///     Draws a frame (defined in the window's class description) around the window.
        /// </summary>
        SwpDrawframe = 0x0020,

        /// <summary>
        ///     Displays the window.
        /// </summary>
        SwpShowwindow = 0x0040,

        /// <summary>
        ///     Hides the window.
        /// </summary>
        SwpHidewindow = 0x0080,

        /// <summary>
        ///     Discards the entire contents of the client area.
        /// </summary>
        SwpNocopybits = 0x0100,

        /// <summary>
        ///     Does not change the owner window's position in the Z order.
        /// </summary>
        SwpNoownerzorder = 0x0200,

        /// <summary>
        ///     Prevents the window from receiving the WM_WINDOWPOSCHANGING message.
        /// </summary>
        SwpNosendchanging = 0x0400,
    }
}
