using System.Windows;
using System.Windows.Documents;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CheckoutAlertWindow.xaml
    /// </summary>
    public partial class CheckoutAlertWindow
    {
        public CheckoutAlertWindow()
        {
            InitializeComponent();

            //Store the content of AdminActionText span 
            checkinText = new Inline[AdminActionText.Inlines.Count];
            // Snapshot the XAML-defined inlines before anything can clear them, so they can be put
            // back later.
            AdminActionText.Inlines.CopyTo(checkinText, 0);

            // The DataContext is read once here; if it is not a CheckoutAlertViewModel yet, the
            // text stays as defined in XAML.
            if (DataContext is CheckoutAlertViewModel vm)
            {
                ShowForceCheckin(vm.CanForceCheckin);
            }
        }

        private readonly Inline[] checkinText;

        private void ShowForceCheckin(bool canForceCheckin)
        {
            if (canForceCheckin)
            {
                //Add the content to the text, in case it was cleared
                if (AdminActionText.Inlines.Count == 0)
                {
                    AdminActionText.Inlines.AddRange(checkinText);
                }
            }
            else
            {
                //Clear the contents of the text, in this case
                AdminActionText.Inlines.Clear();
            }

        }
    }
}
