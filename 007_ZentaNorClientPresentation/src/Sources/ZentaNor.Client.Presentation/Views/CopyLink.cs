/*
 * Attached properties let any framework element run a command on a left mouse press, passing the
 * element's DataContext as the command parameter. Setting ClickCommand hooks the mouse and
 * Unloaded handlers. Unloading swaps them for a Loaded handler, which restores them when the
 * element comes back, so the handlers follow the element's lifetime in the visual tree.
 * CopyOnClick gates whether the command runs and is inherited down the tree.
 */
using System.Windows;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Views
{
	public static class CopyLink
	{
		public static readonly DependencyProperty ClickCommandProperty =
			DependencyProperty.RegisterAttached(
				"ClickCommand",
				typeof(ICommand),
				typeof(CopyLink), new PropertyMetadata(null, ClickCommandChanged));
		/// <summary>
		/// Inherits lets CopyOnClick be set once on a container and apply to every descendant that
		/// has a ClickCommand.
		/// </summary>
		public static readonly DependencyProperty CopyOnClickProperty =
			DependencyProperty.RegisterAttached(
				"CopyOnClick",
				typeof(bool),
				typeof(CopyLink),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		private static void ClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is FrameworkElement element)
			{
				// Only a first assignment or a clear changes the subscriptions. Replacing one
				// command with another leaves the handlers attached, and the click handler reads
				// the current value, so the new command runs.
				if (e.OldValue == null || e.OldValue == DependencyProperty.UnsetValue)
				{
					element.MouseLeftButtonDown += ElementOnMouseLeftButtonDown;
					element.Unloaded += ElementOnUnloaded;
				}
				else if (e.NewValue == null || e.NewValue == DependencyProperty.UnsetValue)
				{
					element.MouseLeftButtonDown -= ElementOnMouseLeftButtonDown;
					element.Unloaded -= ElementOnUnloaded;
					element.Loaded -= ElementOnLoaded;
				}
			}
		}

		private static void ElementOnUnloaded(object sender, RoutedEventArgs e)
		{
			if (sender is FrameworkElement element)
			{
				element.MouseLeftButtonDown -= ElementOnMouseLeftButtonDown;
				element.Unloaded -= ElementOnUnloaded;
				element.Loaded -= ElementOnLoaded;
				// Removing before adding keeps at most one Loaded subscription if Unloaded fires
				// more than once.
				element.Loaded += ElementOnLoaded;
			}
		}

		private static void ElementOnLoaded(object sender, RoutedEventArgs e)
		{
			if (sender is FrameworkElement element)
			{
				element.Loaded -= ElementOnLoaded;
				// Each remove-then-add pair prevents duplicate handlers, which would run the
				// command twice per click.
				element.MouseLeftButtonDown -= ElementOnMouseLeftButtonDown;
				element.MouseLeftButtonDown += ElementOnMouseLeftButtonDown;
				element.Unloaded -= ElementOnUnloaded;
				element.Unloaded += ElementOnUnloaded;
			}
		}

		private static void ElementOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is FrameworkElement element && (bool) element.GetValue(CopyOnClickProperty))
			{
				ICommand command = (ICommand) element.GetValue(ClickCommandProperty);


				command?.Execute(element.DataContext);
			}
		}

		public static ICommand GetClickCommand(DependencyObject element) => (ICommand) element.GetValue(ClickCommandProperty);

		public static void SetClickCommand(DependencyObject element, ICommand value) => element.SetValue(ClickCommandProperty, value);

		/// <summary>
		/// When true and ClickCommand is defined the command will be executed on click
		/// </summary>
		public static void SetCopyOnClick(DependencyObject element, bool value) => element.SetValue(CopyOnClickProperty, value);

		/// <summary>
		/// When true and ClickCommand is defined the command will be executed on click
		/// </summary>
		public static bool GetCopyOnClick(DependencyObject element) => (bool) element.GetValue(CopyOnClickProperty);
	}
}
