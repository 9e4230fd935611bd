/*
 * Positions the attached window, keeps it there across sessions, and turns closing into hiding so
 * the same window can be shown again. On the first activation it tries to restore the saved
 * geometry from DialogVisualParameters, clamped into the working area of the matching monitor. If
 * there is none, or it does not fit, the window is placed next to the taskbar notification area
 * and new parameters are created from the window's current geometry. After that, size and location
 * changes are written back into the same parameters object. Screen and tray coordinates come in
 * device pixels and are multiplied by ScalingFactor to convert them into WPF units.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;

using ZentaNor.Client.Common.Contracts.Models;

using Point = System.Drawing.Point;
using Screen = System.Windows.Forms.Screen;

namespace ZentaNor.Client.Presentation.Tools
{
	public class ActivityCenterShowingBehavior : System.Windows.Interactivity.Behavior<Window>
	{
		/// <summary>
		/// Holds the geometry object that is both restored from and written back to, so a binding
		/// can persist it.
		/// </summary>
		public static readonly DependencyProperty DialogVisualParametersProperty = DependencyProperty.Register("DialogVisualParameters", typeof(ActivityCenterVisualParameters), typeof(ActivityCenterShowingBehavior), new UIPropertyMetadata(null));
		/// <summary>
		/// In WPF units at 100% scaling; PlaceNotificationArea multiplies it by ScalingFactor.
		/// </summary>
		private const int ActivityCenterDefaultPositionMargin = 20;

		private Window attachedWindow;
		/// <summary>
		/// Toggled on each deactivation while owned windows exist, so owned windows are centred on
		/// every second such deactivation.
		/// </summary>
		private bool postponedHide;
		private double scalingFactor;
		private AppBarInfo appBarInfo;
		/// <summary>
		/// Stays false until the first activation finishes, so the size and location handlers do
		/// not overwrite the saved parameters while ApplyUIParameters is still moving and resizing
		/// the window.
		/// </summary>
		private bool isUIParametersInitialized;

		/// <summary>
		/// Ratio of WPF units to device pixels, for example 0.667 at 150% scaling; GetScalingFactor
		/// computes it when the stored value truncates to zero.
		/// </summary>
		public double ScalingFactor
		{
			get
			{
				if ((int)scalingFactor == 0)
				{
					scalingFactor = GetScalingFactor();
				}

				return scalingFactor;
			}
		}

		public ActivityCenterVisualParameters DialogVisualParameters
		{
			get { return (ActivityCenterVisualParameters)GetValue(DialogVisualParametersProperty); }
			set { SetValue(DialogVisualParametersProperty, value); }
		}

		/// <inheritdoc />
		protected override void OnAttached()
		{
			base.OnAttached();

			postponedHide = false;
			appBarInfo = new AppBarInfo();
			attachedWindow = AssociatedObject;
			if (attachedWindow != null)
			{
				attachedWindow.Deactivated += WindowDeactivated;
				attachedWindow.Activated += WindowActivated;
				attachedWindow.Closing += WindowClosing;
				attachedWindow.SizeChanged += WindowSizeChanged;
				attachedWindow.LocationChanged += WindowLocationChanged;
			}
		}

		/// <inheritdoc />
		protected override void OnDetaching()
		{
			if (attachedWindow != null)
			{
				attachedWindow.Deactivated -= WindowDeactivated;
				attachedWindow.Activated -= WindowActivated;
				attachedWindow.Closing -= WindowClosing;
				attachedWindow.SizeChanged -= WindowSizeChanged;
				attachedWindow.LocationChanged -= WindowLocationChanged;
			}

			base.OnDetaching();
		}

		private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (DialogVisualParameters != null && isUIParametersInitialized)
			{
				DialogVisualParameters.Width = e.NewSize.Width;
				DialogVisualParameters.Height = e.NewSize.Height;
				DialogVisualParameters.Top = attachedWindow.Top;
				DialogVisualParameters.Left = attachedWindow.Left;
				DialogVisualParameters.IsMaximized = attachedWindow.WindowState == WindowState.Maximized;
				// Restore bounds are stored too, so a maximized window can come back at its normal
				// size.
				DialogVisualParameters.RestoreHeight = attachedWindow.RestoreBounds.Height;
				DialogVisualParameters.RestoreWidth = attachedWindow.RestoreBounds.Width;
			}
		}

		private void WindowLocationChanged(object sender, EventArgs e)
		{
			if (DialogVisualParameters != null && isUIParametersInitialized)
			{
				DialogVisualParameters.Top = attachedWindow.Top;
				DialogVisualParameters.Left = attachedWindow.Left;
			}
		}

		private void WindowClosing(object sender, CancelEventArgs e)
		{
			// Cancelling the close keeps the window instance alive for the next time it is shown.
			e.Cancel = true;
			attachedWindow.Hide();
		}

		private void WindowActivated(object sender, EventArgs e)
		{
			if (!isUIParametersInitialized)
			{
				// A false result means there were no saved parameters, they failed to apply, or
				// they could not be fitted on screen.
				if (!ApplyUIParameters())
				{
					PlaceNotificationArea();

					// Captured after placement so the new parameters describe the position next to
					// the tray.
					DialogVisualParameters = new ActivityCenterVisualParameters(attachedWindow.Height, attachedWindow.Width, attachedWindow.Top, attachedWindow.Left, attachedWindow.WindowState == WindowState.Maximized, attachedWindow.RestoreBounds.Height, attachedWindow.RestoreBounds.Width);
				}

				isUIParametersInitialized = true;
			}
		}

		private void WindowDeactivated(object sender, EventArgs e)
		{
			// The first deactivation while owned windows exist only centres them; the next one
			// clears the flag.
			if (attachedWindow.OwnedWindows.Count > 0 && !postponedHide)
			{
				postponedHide = true;
				SetChildWindowToCenterOfScreen();
				return;
			}

			postponedHide = false;
		}

		private void SetChildWindowToCenterOfScreen()
		{
			foreach (Window childWindow in attachedWindow.OwnedWindows)
			{
				var width = childWindow.Width / 2d;
				var height = childWindow.Height / 2d;

				try
				{
					// An X of zero is treated as "no taskbar monitor found", and the primary
					// screen's centre is used instead.
					var center = appBarInfo.GetCenterOfWorkAreaTaskBarMonitor();
					if (center.X == 0)
					{
						var maxWidth = SystemParameters.PrimaryScreenWidth;
						var maxHeight = SystemParameters.PrimaryScreenHeight;
						// Example: primary width 1920, factor 1, child width 400 gives Left = 960
						// - 200 = 760.
						childWindow.Left = (maxWidth * ScalingFactor / 2d) - width; 
						childWindow.Top = (maxHeight * ScalingFactor / 2d) - height;
					}
					else
					{
						childWindow.Left = (center.X * ScalingFactor) - width;
						childWindow.Top = (center.Y * ScalingFactor) - height;
					}
				}
				catch
				{
					// Fallback: centre on the primary work area, which WPF already reports in WPF
					// units.
					var workArea = SystemParameters.WorkArea;
					childWindow.Left = workArea.Left + ((workArea.Right - workArea.Left) / 2d) - width;
					childWindow.Top = workArea.Top + ((workArea.Bottom - workArea.Top) / 2d) - height;
				}
			}
		}

		private bool ApplyUIParameters()
		{
			try
			{
				if (DialogVisualParameters != null)
				{
					var correctUIParameters = GetAdjustedWindowRectangle();
					if (correctUIParameters.HasValue)
					{
						attachedWindow.Top = correctUIParameters.Value.Y;
						attachedWindow.Left = correctUIParameters.Value.X;
						attachedWindow.Width = correctUIParameters.Value.Width;
						attachedWindow.Height = correctUIParameters.Value.Height;
						if (DialogVisualParameters.IsMaximized)
						{
							attachedWindow.WindowState = WindowState.Maximized;
						}
					}

					// True only when a rectangle that fits the working area was applied; the
					// maximized state is restored after the normal bounds.
					return correctUIParameters.HasValue;
				}
			}
			catch
			{
				return false;
			}

			return false;
		}

		private Rectangle? GetAdjustedWindowRectangle()
		{
			// A maximized window is described by its restore size, so the check uses the
			// normal-window footprint.
			var dialogRectangle = new Rectangle(
				(int)DialogVisualParameters.Left,
				(int)DialogVisualParameters.Top,
				DialogVisualParameters.IsMaximized ? (int)DialogVisualParameters.RestoreWidth : (int)DialogVisualParameters.Width,
				DialogVisualParameters.IsMaximized ? (int)DialogVisualParameters.RestoreHeight : (int)DialogVisualParameters.Height);

			// Picks the monitor for the saved rectangle and takes its area without the taskbar,
			// then scales that area into WPF units.
			var area = Screen.FromRectangle(dialogRectangle).WorkingArea;
			var workingAreaRectangle = new Rectangle((int)(area.X * ScalingFactor), (int)(area.Y * ScalingFactor), (int)(area.Width * ScalingFactor), (int)(area.Height * ScalingFactor));
			if (!workingAreaRectangle.Contains(dialogRectangle))
			{
				AdjustPositionToLeftScreenBorder(ref dialogRectangle, workingAreaRectangle);
				AdjustPositionToRightScreenBorder(ref dialogRectangle, workingAreaRectangle);
				AdjustPositionToTopScreenBorder(ref dialogRectangle, workingAreaRectangle);
				AdjustPositionToBottomScreenBorder(ref dialogRectangle, workingAreaRectangle);
			}

			// Null when clamping could not fit the rectangle, for example when it is larger than
			// the working area.
			return workingAreaRectangle.Contains(dialogRectangle) ? dialogRectangle : (Rectangle?)null;
		}

		private void AdjustPositionToLeftScreenBorder(ref Rectangle windowRectangle, Rectangle windowWorkingAreaRectangle)
		{
			if (!windowWorkingAreaRectangle.Contains(new Point(windowRectangle.X, windowWorkingAreaRectangle.Y)))
			{
				// Example: X = -50 with the area starting at 0 gives X = 0.
				windowRectangle = new Rectangle(Math.Max(windowWorkingAreaRectangle.X, windowRectangle.X), windowRectangle.Y, windowRectangle.Width, windowRectangle.Height);
			}
		}

		private void AdjustPositionToRightScreenBorder(ref Rectangle windowRectangle, Rectangle windowWorkingAreaRectangle)
		{
			if (!windowWorkingAreaRectangle.Contains(new Point(windowRectangle.X + windowRectangle.Width, windowWorkingAreaRectangle.Y)))
			{
				// Example: an area 1920 wide, X 1700 and width 400 give X = min(1520, 2100) =
				// 1520.
				windowRectangle = new Rectangle(Math.Min(windowWorkingAreaRectangle.Right - windowRectangle.Width, windowRectangle.X + windowRectangle.Width), windowRectangle.Y, windowRectangle.Width, windowRectangle.Height);
			}
		}

		private void AdjustPositionToTopScreenBorder(ref Rectangle windowRectangle, Rectangle windowWorkingAreaRectangle)
		{
			if (!windowWorkingAreaRectangle.Contains(new Point(windowWorkingAreaRectangle.X, windowRectangle.Y)))
			{
				windowRectangle = new Rectangle(windowRectangle.X, Math.Max(windowWorkingAreaRectangle.Y, windowRectangle.Y), windowRectangle.Width, windowRectangle.Height);
			}
		}

		private void AdjustPositionToBottomScreenBorder(ref Rectangle windowRectangle, Rectangle windowWorkingAreaRectangle)
		{
			if (!windowWorkingAreaRectangle.Contains(new Point(windowWorkingAreaRectangle.X, windowRectangle.Y + windowRectangle.Height)))
			{
				// Example: area bottom 1040, height 600 and Y 600 give Y = 440.
				windowRectangle = new Rectangle(windowRectangle.X, Math.Min(windowWorkingAreaRectangle.Bottom - windowRectangle.Height, windowRectangle.Y), windowRectangle.Width, windowRectangle.Height);
			}
		}

		private void PlaceNotificationArea()
		{
			double margin = ActivityCenterDefaultPositionMargin;
			double left = 0;
			double top = 0;
			try
			{
				// Normal state is set first so that RestoreBounds matches the size actually shown.
				attachedWindow.WindowState = WindowState.Normal;

				margin *= ScalingFactor;
				var tray = TrayInfo.GetTrayLocation();
				switch (TrayInfo.GetTrayPosition())
				{
					case TrayPosition.Right:
					case TrayPosition.Bottom:
						// The window sits above and to the left of the tray point. Example: factor
						// 1, tray (1900, 1040), size 400x600 gives Top 420 and Left 1480.
						top = (tray.Y * ScalingFactor) - attachedWindow.RestoreBounds.Height - margin;
						left = (tray.X * ScalingFactor) - attachedWindow.RestoreBounds.Width - margin;
						break;

					case TrayPosition.Top:
						top = (tray.Y * ScalingFactor) + margin;
						left = (tray.X * ScalingFactor) - attachedWindow.RestoreBounds.Width - margin;
						break;

					case TrayPosition.Left:
						top = (tray.Y * ScalingFactor) - attachedWindow.RestoreBounds.Height - margin;
						left = (tray.X * ScalingFactor) + margin;
						break;
				}

				attachedWindow.Left = left;
				attachedWindow.Top = top;
			}
			catch (Exception)
			{
				// Any failure while reading the tray falls back to the bottom-right corner of the
				// primary work area.
				var workArea = SystemParameters.WorkArea;
				attachedWindow.Left = workArea.Right - attachedWindow.Width - margin;
				attachedWindow.Top = workArea.Bottom - attachedWindow.Height - margin;
			}
		}

		private double GetScalingFactor()
		{
			double scalingFactor = 1;
			// Null before the window has a presentation source; the factor then stays 1.
			var source = PresentationSource.FromVisual(attachedWindow);

			if (source != null)
			{
				Matrix m = source.CompositionTarget.TransformToDevice;

				if (m.M11 != 0)
				{
					// M11 is device pixels per WPF unit, so 1.5 at 150% becomes 0.667.
					scalingFactor = (1 / m.M11);
				}
			}

			return scalingFactor;
		}
	}
}
