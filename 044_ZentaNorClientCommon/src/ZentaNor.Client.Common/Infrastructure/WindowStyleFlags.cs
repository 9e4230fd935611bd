namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Window style flags.
    /// </summary>
    public static class WindowStyleFlags
    {
        /// <summary>
        /// The window is an overlapped window. An overlapped window has a title bar and a border.
        /// </summary>
        public const uint WsOverlapped = 0x00000000;

        /// <summary>
        /// The window has a maximize button.
        /// </summary>
        public const uint WsMaximizebox = 0x00010000;

        /// <summary>
        /// The window is a pop-up window. This style cannot be used with the WS_CHILD style.
        /// </summary>
        public const uint WsPopup = 0x80000000;

        /// <summary>
        /// The window is a child window. A window with this style cannot have a menu bar.
        /// </summary>
        public const uint WsChild = 0x40000000;

        /// <summary>
        /// Clips child windows relative to each other; that is, when a particular child window 
        /// receives a WM_PAINT message, the WS_CLIPSIBLINGS style clips all other overlapping child windows out of the region of the child window to be updated
        /// </summary>
        public const uint WsClipsiblings = 0x04000000;

        /// <summary>
        /// Excludes the area occupied by child windows when you draw within the parent window. This style is used when you create the parent window.
        /// </summary>
        public const uint WsClipchildren = 0x02000000;
                
        /// <summary>
        /// The window is initially visible. 
        /// This style can be turned on and off by using the ShowWindow or SetWindowPos function.
        /// </summary>
        public const uint WsVisible = 0x10000000;
                
        /// <summary>
        /// The window is initially disabled. A disabled window cannot receive input from the user.
        /// To change this after a window has been created, use the EnableWindow function.
        /// </summary>
        public const uint WsDisabled = 0x08000000;
        
        /// <summary>
        /// The window is initially minimized. 
        /// Same as the WS_ICONIC style.
        /// </summary>
        public const uint WsMinimize = 0x20000000;

        /// <summary>
        /// The window is initially maximized. 
        /// </summary>
        public const uint WsMaximize = 0x01000000;
                
        /// <summary>
        /// The window has a title bar (includes the WS_BORDER style). 
        /// </summary>
        public const uint WsCaption = 0x00C00000;

        /// <summary>
        /// The window has a thin-line border.
        /// </summary>
        public const uint WsBorder = 0x00800000;

        /// <summary>
        /// The window has a border of a style typically used with 
        /// dialog boxes. 
        /// A window with this style cannot have a title bar. 
        /// </summary>
        public const uint WsDlgframe = 0x00400000;

        /// <summary>
        /// The window has a vertical scroll bar.
        /// </summary>
        public const uint WsVscroll = 0x00200000;

        /// <summary>
        /// The window has a horizontal scroll bar.
        /// </summary>
        public const uint WsHscroll = 0x00100000;

        /// <summary>
        /// The window has a window menu on its title bar. The WS_CAPTION style must also be specified.
        /// </summary>
        public const uint WsSysmenu = 0x00080000;

        /// <summary>
        /// The window has a sizing border. Same as the WS_SIZEBOX style.
        /// </summary>
        public const uint WsThickframe = 0x00040000;

        /// <summary>
        /// The window has a minimize button. Cannot be combined with the 
        /// WS_EX_CONTEXTHELP extended style. 
        /// The WS_SYSMENU style must also be specified.
        /// </summary>
        public const uint WsMinimizebox = 0x00020000;

        /// <summary>
        /// The window is the first control of a group of controls. 
        /// The group consists of this first control and all controls defined 
        /// after it, up to the next control with the WS_GROUP style. 
        /// The first control in each group usually has the WS_TABSTOP style so that the user can
        /// move from group to group. The user can subsequently change the keyboard focus from 
        /// one control in the group to the next control in the group by using the direction keys.
        /// 
        /// You can turn this style on and off to change dialog box navigation.
        /// To change this style after a window has been created, use the SetWindowLong function. 
        /// </summary>
        public const uint WsGroup = 0x00020000;

        /// <summary>
        /// The window is a control that can receive the keyboard focus when the user presses the TAB key.
        /// Pressing the TAB key changes the keyboard focus to the next control with the WS_TABSTOP style.  
        /// 
        /// You can turn this style on and off to change dialog box navigation. To change this style 
        /// after a window has been created, use the SetWindowLong function. For user-created windows 
        /// and modeless dialogs to work with tab stops, alter the message loop to call the 
        /// IsDialogMessage function.
        /// </summary>
        public const uint WsTabstop = 0x00010000;

        /// <summary>
        /// The window has a sizing border, a title bar, a window menu, 
        /// and minimize and maximize buttons.
        /// </summary>
        public const uint WsOverlappedwindow = WsOverlapped | WsCaption | WsSysmenu | WsThickframe | WsMinimizebox |
                                               WsMaximizebox;

        /// <summary>
        /// The window is a pop-up window. The WS_CAPTION and WS_POPUPWINDOW styles must be combined to make the 
        /// window menu visible.
        /// </summary>
        public const uint WsPopupwindow = WsPopup | WsBorder | WsSysmenu;

        /// <summary>
        /// Creates a child window. Same as the WS_CHILD style.
        /// </summary>
        public const uint WsChildwindow = WsChild;

        /// <summary>
        /// Creates an overlapped window. An overlapped window has a title bar and a border. Same as the WS_OVERLAPPED style.
        /// </summary>
        public const uint WsTiled = WsOverlapped;

        /// <summary>
        /// Creates a window that is initially minimized. Same as the WS_MINIMIZE style.
        /// </summary>
        public const uint WsIconic = WsMinimize;

        /// <summary>
        /// Creates a window that has a sizing border. Same as the WS_THICKFRAME style.
        /// </summary>
        public const uint WsSizebox = WsThickframe;

        /// <summary>
        /// Creates an overlapped window with the WS_OVERLAPPED, WS_CAPTION, WS_SYSMENU, WS_THICKFRAME, WS_MINIMIZEBOX,
        /// and WS_MAXIMIZEBOX styles. Same as the WS_OVERLAPPEDWINDOW style.
        /// </summary>
        public const uint WsTiledwindow = WsOverlappedwindow;
    }
}
