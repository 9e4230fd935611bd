using System;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// WindowExtended style flags.
    /// </summary>
    [Flags]
    public enum WindowStyleExtended
    {
        /// <summary>
        /// Accepts drag-drop files.
        /// </summary>
        WsExAcceptfiles = 0x00000010,

        /// <summary>
        /// Forces a top-level window onto the taskbar when the window is visible.
        /// </summary>
        WsExAppwindow = 0x00040000,

        /// <summary>
        /// Specifies that a window has a border with a sunken edge.
        /// </summary>
        WsExClientedge = 0x00000200,

        /// <summary>
        /// Paints all descendants of a window in bottom-to-top painting order using double-buffering. Bottom-to-top painting order allows a descendent window to have translucency (alpha) and transparency (color-key) effects, but only if the descendent window also has the WS_EX_TRANSPARENT bit set. Double-buffering allows the window and its descendents to be painted without flicker. This cannot be used if the window has a class style of either CS_OWNDC or CS_CLASSDC.
        /// </summary>
        WsExComposited = 0x02000000,

        /// <summary>
        /// Includes a question mark in the title bar of the window. When the user clicks the question mark, the cursor changes to a question mark with a pointer. If the user then clicks a child window, the child receives a WM_HELP message. The child window should pass the message to the parent window procedure, which should call the WinHelp function using the HELP_WM_HELP command. The Help application displays a pop-up window that typically contains help for the child window. 
        /// WS_EX_CONTEXTHELP cannot be used with the WS_MAXIMIZEBOX or WS_MINIMIZEBOX styles. 
        /// </summary>
        WsExContexthelp = 0x00000400,

        /// <summary>
        /// The window itself contains child windows that should take part in dialog box navigation. If this style is specified, the dialog manager recurses into children of this window when performing navigation operations such as handling the TAB key, an arrow key, or a keyboard mnemonic. 
        /// </summary>
        WsExControlparent = 0x00010000,

        /// <summary>
        /// The window has a double border.
        /// </summary>
        WsExDlgmodalframe = 0x00000001,

        /// <summary>
        /// Create a tool window; that is, a window whose size is equal to the SM_CXSMICON windows and for which minimized and maximized bitmaps should be saved under the desktop. Windows created with this style do not appear in the taskbar or multi window viewers.
        /// </summary>
        WsExToolwindow = 0x00000080,

        /// <summary>
        /// Creates a top-most window
        /// </summary>
        WsExTopmost = 0x00000008,

        /// <summary>
        /// Creates a window that has a three-dimensional border style intended to be used for items that do not accept user input. 
        /// </summary>
        WsExStaticedge = 0x00020000,

        /// <summary>
        /// The window is an MDI child window.
        /// </summary>
        WsExMdichild = 0x00000040,

        /// <summary>
        /// Specifies that a child window created with this style does not send the WM_PARENTNOTIFY message to its parent window when it is created or destroyed. 
        /// </summary>
        WsExNoparentnotify = 0x00000004,

        /// <summary>
        /// The window does not render to a surface, which allows drawing to be done within the window area with no remnants on the screen. 
        /// </summary>
        WsExNoredirectionbitmap = 0x00200000,

        /// <summary>
        /// The window has generic "right-aligned" properties. This depends on the window class. 
        /// </summary>
        WsExRight = 0x00001000,

        /// <summary>
        /// The window has generic left-aligned properties, which is the default. 
        /// </summary>
        WsExLeft = 0x00000000,

        /// <summary>
        /// The window text is displayed using left-to-right reading-order properties, which is the default.
        /// </summary>
        WsExLtrreading = 0x00000000,

        /// <summary>
        /// The window displays text that is aligned to the right for Hebrew or Arabic text; otherwise, it is displayed using the same alignment as a language with a left-to-right reading order. 
        /// </summary>
        WsExRtlreading = 0x00002000,

        /// <summary>
        /// The vertical scroll bar (if present) is to the right of the client area, which is the default.
        /// </summary>
        WsExRightscrollbar = 0x00000000,

        /// <summary>
        /// If the shell language is Hebrew, Arabic, or another language that supports reading order alignment, the vertical scroll bar (if present) is to the left of the client area. For other languages, the style is ignored.
        /// </summary>
        WsExLeftscrollbar = 0x00004000,

        /// <summary>
        /// A top-level window created with this style does not become the foreground window when the user clicks it. The system does not bring this window to the foreground when the user minimizes or closes the foreground window. 
        ///  To activate the window, use the SetActiveWindow or SetForegroundWindow function.
        ///  The window does not appear on the taskbar by default. To force the window to appear on the taskbar, use the WS_EX_APPWINDOW style.
        /// </summary>
        WsExNoactivate = 0x08000000,

        /// <summary>
        /// The window that is being created does not inherit its layout from its parent window. 
        /// </summary>
        WsExNoinheritlayout = 0x00100000,

        /// <summary>
        /// The window is a layered window.
        /// </summary>
        WsExLayered = 0x00080000,

        /// <summary>
        /// If the shell language is Hebrew, Arabic, or another language that supports reading-order alignment,
        /// the horizontal origin of the window is on the right edge.
        /// </summary>
        WsExLayoutrtl = 0x00400000,

        /// <summary>
        /// The window should not be painted until siblings beneath the window (that were
        /// created by the same thread) have been painted. The window appears transparent because the bits of
        /// underlying sibling windows have already been painted.
        /// </summary>
        WsExTransparent = 0x00000020,

        /// <summary>
        /// The window has a border with a raised edge.
        /// </summary>
        WsExWindowedge = 0x00000100,
    }
}
