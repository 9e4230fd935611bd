/*
 * A login window with an IsActivated property that activates the window whenever the property
 * turns true while the window is inactive.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
	public partial class DefaultBrowserLoginForm : Window
	{
		public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register(
			"IsActivated",
			typeof(bool),
			typeof(Window),
			new PropertyMetadata(default(bool), IsActivatedChanged));

		private static void IsActivatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Setting the property to false does nothing. For a non-Window owner the result is
			// null, which is not false, so the cast never runs.
			if ((bool) e.NewValue && (d as Window)?.IsActive == false)
			{
				((Window) d).Activate();
			}
		}

		#region Properties

		public bool IsActivated
		{
			get => (bool) GetValue(IsActivatedProperty);
			set => SetValue(IsActivatedProperty, value);
		}

		#endregion

		public DefaultBrowserLoginForm()
		{
			InitializeComponent();
		}
	}
}
