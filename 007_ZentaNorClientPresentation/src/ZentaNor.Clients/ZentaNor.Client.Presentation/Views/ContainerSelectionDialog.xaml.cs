using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
	/// <summary>
	/// Interaction logic for ContainerSelectionDialog.xaml
	/// </summary>
	public partial class ContainerSelectionDialog : Window
	{
		public ContainerSelectionDialog()
		{
			// Loads the dialog's XAML; no other initialization happens in code.
			this.InitializeComponent();
		}
	}
}
