/*
 * Code-behind for a custom-chromed window: it wires keyboard and mouse handlers for the header
 * buttons, the settings and tab menus, and dragging, and hooks the Win32 window procedure so that
 * maximizing fits the monitor work area. Buttons and keys lead into Hide, Minimize and FullScreen,
 * which only change visibility or WindowState. The StateChanged handler then mirrors that state
 * onto the maximize toggle. OnApplyTemplate installs WindowProc, which answers WM_GETMINMAXINFO
 * and corrects WM_WINDOWPOSCHANGING while maximized, both from limits computed by GetMaxMinInfo.
 * That computation combines the nearest monitor's work area, frame padding derived from
 * GetWindowBorders, and the window's MinWidth/MinHeight converted to device pixels.
 */
using ZentaNor.Client.Common.Infrastructure;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Point = System.Windows.Point;
using Rect = ZentaNor.Client.Common.Infrastructure.Rect;

namespace ZentaNor.Client.Presentation.Views
{
    public partial class NotificationAreaWindow
    {
        #region Fields

        /// <summary>
        /// Bindable tooltip text for the full-screen control. It is registered with no default and
        /// no change callback, so it reads null until set.
        /// </summary>
        public static DependencyProperty FullScreenTooltipProperty = DependencyProperty.Register(
            "FullScreenTooltip",
            typeof(string),
            typeof(NotificationAreaWindow),
            new PropertyMetadata((PropertyChangedCallback)null));

        #endregion

        #region Constructors and Destructors

        public NotificationAreaWindow()
        {
            InitializeComponent();
            // Subscribed here so that every WindowState change updates the maximize toggle,
            // whether it comes from the buttons, the keyboard, dragging or the system.
            this.StateChanged += this.NotificationAreaWindow_StateChanged;
        }

        #endregion

        #region Properties

        public string FullScreenTooltip
        {
            get { return (string)this.GetValue(FullScreenTooltipProperty); }
            set { this.SetValue(FullScreenTooltipProperty, value); }
        }

        #endregion

        #region Methods
        private void NotificationAreaWindow_StateChanged(object sender, EventArgs e)
        {
            // The toggle is checked exactly when the window is maximized; Normal and Minimized
            // both leave it unchecked.
            this.MaximazeToggleButton.ToogleButton.IsChecked = WindowState == WindowState.Maximized;
        }

        /// <summary>
        /// Escape hides the window instead of closing it, so the same instance can be shown again.
        /// Base handling still runs afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Hide();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Only the left button opens the menu; right and middle clicks fall through.
        /// </summary>
        private void SettingsElementClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.OpenSettingsContextMenu();
            }
        }

        /// <summary>
        /// Shared by the click and Down-key handlers. The DataContext is copied because a
        /// ContextMenu opens in its own popup and does not inherit it from the window. The menu is
        /// anchored below its owner.
        /// </summary>
        private void OpenSettingsContextMenu()
        {
            var menuOwner = this.SettingsContextMenuOwner;
            menuOwner.ContextMenu.DataContext = this.DataContext;
            menuOwner.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menuOwner.ContextMenu.PlacementTarget = menuOwner;
            menuOwner.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Down opens the settings menu and is marked handled so the key stops routing further.
        /// </summary>
        private void OpenContextMenuOnKeyDownPressed(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Down)
            {
                this.OpenSettingsContextMenu();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter and Space act like a click on the close button; other keys keep routing.
        /// </summary>
        private void CloseWindowButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                Hide();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter and Space mirror the minimize and full-screen button clicks in the same way.
        /// </summary>
        private void MinimizeButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                Minimize();
                e.Handled = true;
            }
        }

        private void FullScreenButtonKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                FullScreen();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Home and End jump to the ends of the scroll viewer. The event is not marked handled, so
        /// it keeps routing, and a sender that is not a ScrollViewer is ignored.
        /// </summary>
        private void ScrollViewerKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.End || e.Key == Key.Home)
            {
                var scrollViewer = sender as ScrollViewer;
                if (scrollViewer != null)
                {
                    if (e.Key == Key.End)
                    {
                        scrollViewer.ScrollToEnd();
                    }
                    else
                    {
                        scrollViewer.ScrollToHome();
                    }
                }
            }
        }

        /// <summary>
        /// Handled is set before hiding so the click does not bubble to parent handlers.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Hide();
        }

        private void FullScreenButtonClick(object sender, RoutedEventArgs e)
        {
            FullScreen();
        }

        private void MinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            Minimize();
        }

        /// <summary>
        /// Dragging the header of a maximized window first restores the window under the cursor,
        /// keeping the cursor at the same relative x position. It then hands off to DragMove, which
        /// needs the left button held.
        /// </summary>
        private void WindowHeaderPanelMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (WindowState == WindowState.Maximized)
                {
                    var mousePosition = e.GetPosition(this);
                    var originalWidth = RestoreBounds.Width;
                    // Maps the cursor offset onto the restored width. For example, a restore width
                    // of 800, an actual width of 1920 and a cursor x of 960 give 400, so the
                    // restored left edge lands 400 units left of the cursor.
                    var percentOfTotalWidth = originalWidth * mousePosition.X / ActualWidth;

                    var pointToWindow = PresentationSource.FromVisual(this);

                    var mousePos = PointToScreen(mousePosition);
                    // PointToScreen yields device pixels, while Left and Top are
                    // device-independent units, so the screen point is converted back through
                    // TransformFromDevice. At 150% scaling, a screen x of 1440 becomes 960.
                    var pointToPhysical = pointToWindow.CompositionTarget.TransformFromDevice.Transform(mousePos);

                    // The window is restored first so that the Left and Top set next apply to the
                    // normal-state bounds.
                    WindowState = WindowState.Normal;
                    Left = pointToPhysical.X - percentOfTotalWidth;
                    // Keeps the cursor at the same height inside the header as before the restore.
                    Top = pointToPhysical.Y - mousePosition.Y;
                }

                DragMove();
            }
        }

        private void Minimize()
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles between Maximized and Normal; from Minimized it goes to Maximized.
        /// </summary>
        private void FullScreen()
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        #endregion

        #region Maximized window properly

        /// <summary>
        /// This needs an existing window handle. When no HwndSource matches it, FromHwnd gives null
        /// and no hook is installed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            source?.AddHook(WindowProc);
        }

        /// <summary>
        /// Only two messages are processed, and every message returns zero. Only WM_GETMINMAXINFO
        /// is marked handled, so default processing is skipped for that message alone.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            MinMaxInfo mmi;
            switch (msg)
            {
                case 0x0024: // WM_GETMINMAXINFO
                    // Copies the native structure out of lParam, lets GetMaxMinInfo overwrite its
                    // limits, and writes it back so the system sees the new values.
                    mmi = (MinMaxInfo)Marshal.PtrToStructure(lParam, typeof(MinMaxInfo));


                    // Adjust the maximized size and position to fit the work area of the correct monitor
                    GetMaxMinInfo(hwnd, ref mmi);

                    Marshal.StructureToPtr(mmi, lParam, true);
                    handled = true;
                    break;
                case 0x0046: // WM_WINDOWPOSCHANGING
                    // Only a window that already has the maximize style is corrected; ordinary
                    // moves and resizes pass through untouched.
                    if ((NativeMethods.GetWindowLong(hwnd, -16) & 0x01000000) != 0) // GWL_STYLE, WS_MAXIMIZE
                    {
                        var pos = (WindowPos)Marshal.PtrToStructure(lParam, typeof(WindowPos));

                        // Starts from a zeroed structure. If no monitor is found, only the minimum
                        // track size is filled and the maximize fields stay zero.
                        mmi = new MinMaxInfo();
                        GetMaxMinInfo(hwnd, ref mmi);

                        var changedPos = false;

                        // Each coordinate that differs from the computed maximized bounds is
                        // overwritten. Flag bit 2 is cleared with a position change and bit 1 with
                        // a size change, so the system applies the new values.
                        if (mmi.ptMaxPosition.x != pos.x)
                        {
                            changedPos = true;
                            pos.flags &= ~(uint)2;
                            pos.x = mmi.ptMaxPosition.x;
                        }

                        if (mmi.ptMaxPosition.y != pos.y)
                        {
                            changedPos = true;
                            pos.flags &= ~(uint)2;
                            pos.y = mmi.ptMaxPosition.y;
                        }

                        if (mmi.ptMaxSize.x != pos.cx)
                        {
                            changedPos = true;
                            pos.flags &= ~(uint)1;
                            pos.cx = mmi.ptMaxSize.x;
                        }

                        if (mmi.ptMaxSize.y != pos.cy)
                        {
                            changedPos = true;
                            pos.flags &= ~(uint)1;
                            pos.cy = mmi.ptMaxSize.y;
                        }

                        // The structure is written back only when some field changed.
                        if (changedPos)
                        {
                            Marshal.StructureToPtr(pos, lParam, true);
                        }
                    }

                    break;
            }

            return (IntPtr)0;
        }

        /// <summary>
        /// Fills mmi with tracking limits and the maximized size and position for the monitor
        /// nearest hwnd. It then raises the minimum track size to the window's own
        /// MinWidth/MinHeight. If MonitorFromWindow returns zero, only that last step runs.
        /// </summary>
        private static void GetMaxMinInfo(IntPtr hwnd, ref MinMaxInfo mmi)
        {
            var monitor = NativeMethods.MonitorFromWindow(hwnd, 2); // MONITOR_DEFAULTTONEAREST

            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new MonitorInfo { cbSize = Marshal.SizeOf(typeof(MonitorInfo)) };
                // cbSize is set before each of these calls so the native side knows the structure
                // size.
                NativeMethods.GetMonitorInfo(monitor, ref monitorInfo);

                var wi = new WindowInfo { cbSize = Marshal.SizeOf(typeof(WindowInfo)) };
                NativeMethods.GetWindowInfo(hwnd, ref wi);

                var rcWorkArea = new Rect();
                // Get HWND for the desktopwindow:
                var desktopWindowHandle = NativeMethods.GetDesktopWindow();

                var wiDesktop = new WindowInfo
                                    {
                                        cbSize = Marshal.SizeOf(typeof(WindowInfo))
                                    };
                NativeMethods.GetWindowInfo(desktopWindowHandle, ref wiDesktop);

                // The Desktop.WorkingArea is the Desktop.Menu that a use can access.
                rcWorkArea.left = rcWorkArea.top = 0;
                rcWorkArea.right = wiDesktop.rcClient.right; // Sreen width
                rcWorkArea.bottom = wiDesktop.rcClient.bottom; // Sreen height


                // Border units times the system sizing-frame thickness give the padding that the
                // inflate step below adds around the rectangle.
                var borderWidth = GetWindowBorders(wi.dwStyle, wi.dwExStyle);
                var deltaX = borderWidth * NativeMethods.GetSystemMetrics(SystemMetric.SmCxSizeFrame);
                var deltaY = borderWidth * NativeMethods.GetSystemMetrics(SystemMetric.SmCxSizeFrame);
                rcWorkArea.Inflate(deltaX, deltaY);
                // The rectangle's left and top start at 0, so after inflating, their negations are
                // read back as the horizontal and vertical padding used for the rest of the
                // calculation.
                borderWidth = -rcWorkArea.left;
                deltaY = -rcWorkArea.top;
                // Captioned windows use the system minimum track size; otherwise the minimum is
                // just the padding on both sides.
                if ((wi.dwStyle & 0x00C00000) != 0) // WS_CAPTION
                {
                    mmi.ptMinTrackSize.x = NativeMethods.GetSystemMetrics(SystemMetric.SmCxMinTrack);
                    mmi.ptMinTrackSize.y = NativeMethods.GetSystemMetrics(SystemMetric.SmCyMinTrack);
                }
                else
                {
                    mmi.ptMinTrackSize.x = 2 * borderWidth;
                    mmi.ptMinTrackSize.y = 2 * deltaY;
                }

                mmi.ptMaxTrackSize.x = NativeMethods.GetSystemMetrics(SystemMetric.SmCxMaxTrack);
                mmi.ptMaxTrackSize.y = NativeMethods.GetSystemMetrics(SystemMetric.SmCyMaxTrack);

                // The maximized window covers the monitor work area plus the padding on both
                // sides, so the frame lies outside the work area. For example, a work area from 0
                // to 1920 with padding 8 gives a width of 1936 at x −8.
                mmi.ptMaxSize.x = monitorInfo.rcWork.right - monitorInfo.rcWork.left + 2 * borderWidth;
                mmi.ptMaxSize.y = monitorInfo.rcWork.bottom - monitorInfo.rcWork.top + 2 * deltaY;
                mmi.ptMaxPosition.x = monitorInfo.rcWork.left - borderWidth;
                mmi.ptMaxPosition.y = monitorInfo.rcWork.top - deltaY;

                // Keeps the maximum track size from falling below the minimum.
                mmi.ptMaxTrackSize.x = Math.Max(mmi.ptMaxTrackSize.x, mmi.ptMinTrackSize.x);
                mmi.ptMaxTrackSize.y = Math.Max(mmi.ptMaxTrackSize.y, mmi.ptMinTrackSize.y);
            }

            // This runs even when no monitor was found. The root visual is a WPF Window only when
            // the handle belongs to one.
            var currentWindow = HwndSource.FromHwnd(hwnd)?.RootVisual as Window;
            if (currentWindow != null)
            {
                // Pixel conversion matters on scaled displays. For example, a MinWidth of 400 at
                // 150% scaling becomes 600, which then overrides a smaller system minimum.
                Point minSize = NotificationAreaWindow.GetMinSizeInPixels(currentWindow);
                mmi.ptMinTrackSize.y = (int)Math.Max(mmi.ptMinTrackSize.y, (double)minSize.Y);
                mmi.ptMinTrackSize.x = (int)Math.Max(mmi.ptMinTrackSize.x, (double)minSize.X);
            }

        }

        /// <summary>
        /// Converts MinWidth/MinHeight from device-independent units to device pixels. A null
        /// window gives (0,0), and a window without a presentation source keeps unscaled values
        /// through the identity matrix.
        /// </summary>
        private static Point GetMinSizeInPixels(Window window)
        {
            Point minDimensions = new Point(window?.MinWidth ?? 0, window?.MinHeight ?? 0);

            if (window != null)
            {
                var matrix = PresentationSource.FromVisual(window)?.CompositionTarget?.TransformToDevice ?? System.Windows.Media.Matrix.Identity;
                minDimensions = matrix.Transform(minDimensions);
            }

            return minDimensions;
        }

        /// <summary>
        /// Counts border units from the extended style: a window edge gives 2, otherwise a static
        /// edge gives 1, and a client edge adds 2. For example, a window edge with a client edge
        /// gives 4, and no edge flags give 0.
        /// </summary>
        private static int GetWindowBorders(uint style, uint extendedStyle)
        {
            var result = 0;
            if ((extendedStyle & 0x00000100) != 0) // WS_EX_WINDOWEDGE
            {
                result = 2;
            }
            else if ((extendedStyle & 0x00020000) != 0) // WS_EX_STATICEDGE
            {
                result = 1;
            }

            if ((extendedStyle & 0x00000200) != 0) // WS_EX_CLIENTEDGE
            {
                result += 2;
            }

            return result;
        }
        #endregion
        /// <summary>
        /// Down opens the tab menu and is marked handled so the key stops routing further.
        /// </summary>
        private void TabMenuKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                OpenTabContextMenu();
                e.Handled = true;
            }
        }

        /// <summary>
        /// As a preview event, the left-button press opens the menu before the button's own
        /// handlers see it.
        /// </summary>
        private void TabMenuPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.OpenTabContextMenu();
            }
        }

        /// <summary>
        /// Anchors the tab menu below its button. Unlike the settings menu, its DataContext is left
        /// unchanged.
        /// </summary>
        private void OpenTabContextMenu()
        {
            this.TabMenuButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.TabMenuButton.ContextMenu.PlacementTarget = this.TabMenuButton;
            this.TabMenuButton.ContextMenu.IsOpen = true;
        }
    }
}
