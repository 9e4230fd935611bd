/*
 * An attached WPF behavior that rescales a window and its content when the window's monitor DPI
 * differs from the system DPI. Once the window is shown, it checks that scaling is enabled and the
 * thread is per-monitor DPI aware, reads the monitor's effective DPI, scales if that differs from
 * the system value, and hooks the window procedure so that WM_DPICHANGED runs the same scaling.
 * The factor applied to the window is stored in two attached properties, so each later change
 * divides out the previous factor instead of compounding it. Any DPI change that arrives while a
 * scaling pass is running is dropped.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using ZentaNor.Client.Presentation.Tools.DpiScaling;

namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    public class WindowPerMonitorDpiBehavior : Behavior<Window>
    {
        /// <summary>
        /// Computed at most once per behavior instance; every scale factor divides by this
        /// baseline.
        /// </summary>
        private Lazy<DpiInfo> systemDpi = new Lazy<DpiInfo>(GetSystemDpiInfo);
        private Lazy<bool> isCustomScalingEnabled = new Lazy<bool>(DpiScalingNativeMethods.CheckCustomScalingIsEnabled);
        /// <summary>
        /// Reentrancy guard for ChangeDpi.
        /// </summary>
        private bool hasActiveDpiScalingProcess;
        private Window targetWindow;
        private HwndSource targetSource;
        private DpiInfo windowDpi;

        /// <summary>
        /// Register property that represents the window scale factor for X-axis (width and left values).
        /// Default value is <see cref="double.NaN"/>.
        /// </summary>
        public static readonly DependencyProperty WindowScaleFactorXProperty
            = DependencyProperty.RegisterAttached("WindowScaleFactorX", typeof(double), typeof(WindowPerMonitorDpiBehavior), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Register property that represents the window scale factor for Y-axis (height and top values).
        /// Default value is <see cref="double.NaN"/>.
        /// </summary>
        public static readonly DependencyProperty WindowScaleFactorYProperty
            = DependencyProperty.RegisterAttached("WindowScaleFactorY", typeof(double), typeof(WindowPerMonitorDpiBehavior), new PropertyMetadata(double.NaN));

        protected override void OnAttached()
        {
            base.OnAttached();
            targetWindow = AssociatedObject;

            // Windows sized to content wait for ContentRendered; manually sized windows start at
            // Loaded.
            if (targetWindow.SizeToContent != SizeToContent.Manual)
            {
                targetWindow.ContentRendered += OnContentRendered;
            }
            else
            {
                targetWindow.Loaded += OnWindowLoaded;
            }

            targetWindow.Closed += OnWindowClosed;

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // All three handlers are removed even though only one of the first two was added;
            // removing a handler that was never added does nothing.
            targetWindow.Loaded -= OnWindowLoaded;
            targetWindow.ContentRendered -= OnContentRendered;
            targetWindow.Closed -= OnWindowClosed;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            InitializeWindowSize();
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            InitializeWindowSize();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // targetSource is set only when InitializeWindowSize passed the awareness check, so
            // the hook exists only then.
            if (targetSource != null)
            {
                targetSource.RemoveHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // For this message wParam carries the new DPI, X in the low word and Y in the high
            // word; the message is marked handled and zero is returned.
            if (msg == (int)WndProcMsg.WM_DPICHANGED)
            {
                windowDpi = new DpiInfo(GetLoWord((uint)wParam), GetHiWord((uint)wParam));
                ChangeDpi(windowDpi);
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void InitializeWindowSize()
        {
            if (!IsPerMonitorDpiAware())
            {
                return;
            }

            // The HwndSource is requested only after Loaded or ContentRendered has fired.
            targetSource = PresentationSource.FromVisual(targetWindow) as HwndSource;
            if (targetSource != null)
            {
                windowDpi = GetDpiFromHwndSource(targetSource);

                // At system DPI no initial scaling happens, but the hook is still added so later
                // monitor moves are caught.
                if (windowDpi != systemDpi.Value)
                {
                    ChangeDpi(windowDpi);
                }

                targetSource.AddHook(WndProc);
            }
        }

        private void ChangeDpi(DpiInfo dpi)
        {
            if (hasActiveDpiScalingProcess)
            {
                return;
            }

            try
            {
                hasActiveDpiScalingProcess = true;

                var contentChild = targetWindow.Content as FrameworkElement;

                // Factors are relative to system DPI: a 144 DPI monitor on a 96 DPI system gives
                // 1.5.
                var factorX = (double)dpi.X / systemDpi.Value.X;
                var factorY = (double)dpi.Y / systemDpi.Value.Y;

                // On the first pass these are the NaN defaults and are treated as 1 below.
                var prevWindowFactorX = GetActiveWindowDpiX(targetWindow);
                var prevWindowFactorY = GetActiveWindowDpiY(targetWindow);

                SetWindowScaleFactorX(targetWindow, factorX);
                SetWindowScaleFactorY(targetWindow, factorY);

                if (contentChild != null)
                {
                    if (dpi == systemDpi.Value)
                    {
                        ScaleTransformInitializationHelper.SetScaleForFrameworkElement(contentChild, 0, 0);
                    }
                    else
                    {
                        ScaleTransformInitializationHelper.SetScaleForFrameworkElement(contentChild, factorX, factorY);
                    }
                }

                // Dividing by the previous factor undoes the earlier scaling: an 800-wide window
                // at factor 1.5 moving back to 96 DPI becomes 800 × (1 / 1.5) ≈ 533.3. A previous
                // factor of 0 or NaN divides by 1.
                var width = targetWindow.Width * (factorX / (prevWindowFactorX == 0 || double.IsNaN(prevWindowFactorX) ? 1 : prevWindowFactorX));
                var height = targetWindow.Height * (factorY / (prevWindowFactorY == 0 || double.IsNaN(prevWindowFactorY) ? 1 : prevWindowFactorY));

                // Keeps the horizontal center fixed using the old width: Left 100 and Width 800
                // give center 500, so a new width of 1200 puts Left at -100. Top is not moved.
                var centerPoint = targetWindow.Left + (targetWindow.Width / 2);
                targetWindow.Left = centerPoint - (width / 2);

                // Size limits are rescaled by the same ratio before Width and Height are assigned.
                UpdateSizeValuieIfInitialized(targetWindow.MinWidth, factorX, prevWindowFactorX, valueToset => targetWindow.MinWidth = valueToset);
                UpdateSizeValuieIfInitialized(targetWindow.MinHeight, factorY, prevWindowFactorY, valueToset => targetWindow.MinHeight = valueToset);

                UpdateSizeValuieIfInitialized(targetWindow.MaxWidth, factorX, prevWindowFactorX, valueToset => targetWindow.MaxWidth = valueToset);
                UpdateSizeValuieIfInitialized(targetWindow.MaxHeight, factorY, prevWindowFactorY, valueToset => targetWindow.MaxHeight = valueToset);

                targetWindow.Width = width;
                targetWindow.Height = height;
            }
            finally
            {
                // Clears the guard even if scaling throws, so later DPI changes are still handled.
                hasActiveDpiScalingProcess = false;
            }
        }

        private void UpdateSizeValuieIfInitialized(double value, double scalefactor, double previousWindowScaleFactor, Action<double> updateValueAction)
        {
            // Limits left at 0 or NaN are skipped. MaxWidth's default of infinity passes this
            // check and stays infinite after multiplying and truncating.
            if (value != 0 && !double.IsNaN(value))
            {
                updateValueAction.Invoke(
                    Math.Truncate(value * (scalefactor / (previousWindowScaleFactor == 0 || double.IsNaN(previousWindowScaleFactor) ? 1 : previousWindowScaleFactor))));
            }
        }

        private bool IsPerMonitorDpiAware()
        {
            // When the custom-scaling check fails, the behavior never scales or hooks the window.
            if (!isCustomScalingEnabled.Value)
            {
                return false;
            }

            var awarenessContext = DpiScalingNativeMethods.GetThreadDpiAwarenessContext();
            var awareness = DpiScalingNativeMethods.GetAwarenessFromDpiAwarenessContext(awarenessContext);
            // Only the per-monitor awareness value counts; any other awareness returns false.
            var isPerMonitorDpiAware = awareness == DPI_AWARENESS.DPI_AWARENESS_PER_MONITOR_AWARE;

            return isPerMonitorDpiAware;
        }

        private DpiInfo GetDpiFromHwndSource(HwndSource targetSource)
        {
            if (targetSource == null || !isCustomScalingEnabled.Value)
            {
                return DpiInfo.Default;
            }

            // Uses the monitor nearest the window, so a window spanning screens still gets a
            // monitor.
            var monitor = DpiScalingNativeMethods.MonitorFromWindow(targetSource.Handle, 2); //MONITOR_DEFAULTTONEAREST
            if (monitor == IntPtr.Zero)
            {
                return DpiInfo.Default;
            }

            // The outputs start at 1, and the call's return value is not checked.
            uint dpiX = 1, dpiY = 1;
            DpiScalingNativeMethods.GetDpiForMonitor(monitor, MONITOR_DPI_TYPE.MDT_Effective_DPI, ref dpiX, ref dpiY);

            return new DpiInfo(dpiX, dpiY);
        }

        private ushort GetLoWord(uint dword)
        {
            // Keeps the low 16 bits.
            return (ushort)(dword & 0x0000ffff);
        }

        private ushort GetHiWord(uint dword)
        {
            // Shifting drops the low 16 bits, leaving the high word.
            return (ushort)(dword >> 16);
        }

        private static DpiInfo GetSystemDpiInfo()
        {
            // Reads the system DPI from a device context for the whole screen; the context is
            // released in the finally block only if one was obtained.
            var screenDC = IntPtr.Zero;
            try
            {
                screenDC = DpiScalingNativeMethods.GetDC(IntPtr.Zero);
                var dpi = new DpiInfo((uint)DpiScalingNativeMethods.GetDeviceCaps(screenDC, DpiScalingNativeMethods.DEVICECAP_LOGPIXELSX), (uint)DpiScalingNativeMethods.GetDeviceCaps(screenDC, DpiScalingNativeMethods.DEVICECAP_LOGPIXELSY));

                return dpi;
            }
            finally
            {
                if (screenDC != IntPtr.Zero)
                {
                    DpiScalingNativeMethods.ReleaseDC(IntPtr.Zero, screenDC);
                }
            }
        }

        public static void SetWindowScaleFactorX(DependencyObject element, double value)
        {
            element.SetValue(WindowScaleFactorXProperty, value);
        }

        /// <summary>
        /// Despite the name, returns the stored X scale factor, not a DPI value; NaN until
        /// ChangeDpi first runs.
        /// </summary>
        public static double GetActiveWindowDpiX(DependencyObject element)
        {
            return (double)element.GetValue(WindowScaleFactorXProperty);
        }

        public static void SetWindowScaleFactorY(DependencyObject element, double value)
        {
            element.SetValue(WindowScaleFactorYProperty, value);
        }

        /// <summary>
        /// Returns the stored Y scale factor; NaN until ChangeDpi first runs.
        /// </summary>
        public static double GetActiveWindowDpiY(DependencyObject element)
        {
            return (double)element.GetValue(WindowScaleFactorYProperty);
        }
    }
}
