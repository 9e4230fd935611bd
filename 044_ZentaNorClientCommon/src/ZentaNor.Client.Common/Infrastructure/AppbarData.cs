namespace ZentaNor.Client.Common.Infrastructure
{
    using System;

    /// <summary>
    ///     <para>
    ///         Contains the application desktop toolbar state information that is passed to the system by using the ABM_GETSTATE
    ///         message.
    ///     </para>
    /// </summary>
    public struct AppbarData
    {
        /// <summary>
        ///     Required. The size of the structure, in bytes.
        /// </summary>
        public UInt32 cbSize;

        /// <summary>
        ///     Required. Handle to the appbar window.
        /// </summary>
        public IntPtr hWnd;

        /// <summary>
        ///     Application-defined message identifier.
        /// </summary>
        public uint uCallbackMessage;

        /// <summary>
        ///     System edge identifier.
        /// </summary>
        public uint uEdge;

        /// <summary>
        ///     Value that depends on the message. 
        /// </summary>
        public Rect rc;

        /// <summary>
        ///     Message parameter. 
        /// </summary>
        public int lParam;
    }
}
