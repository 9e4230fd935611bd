/*
 * Adds an attached nullable-bool IsVisible that drives an element's Visibility: true shows the
 * element, while false or null collapse it. Objects that are not FrameworkElements are ignored.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Tools
{
	public class AttachedProperties
	{
		/// <summary>
		/// The default is null, so the callback runs only after a value is set.
		/// </summary>
		public static readonly DependencyProperty IsVisibleProperty =
			DependencyProperty.RegisterAttached(
				"IsVisible",
				typeof(bool?),
				typeof(AttachedProperties),
				new PropertyMetadata(null, IsVisibleChangedCallback));

		private static void IsVisibleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is FrameworkElement element))
			{
				return;
			}

			// Collapsed rather than Hidden, so a false value also frees the element's layout
			// space.
			element.Visibility = (bool?)e.NewValue == true
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		#region IsVisible Property Accessors

		public static void SetIsVisible(DependencyObject element, bool? value)
		{
			element.SetValue(IsVisibleProperty, value);
		}

		public static bool? GetIsVisible(DependencyObject element)
		{
			return (bool?)element.GetValue(IsVisibleProperty);
		}
		#endregion
	}
}
