/*
 * Code-behind for a wizard page whose date pickers clear their selection when the entered date
 * falls outside Constants.MinDate to Constants.MaxDate.
 */
using System.Windows.Controls;

namespace ZentaNor.LDService.InstallerUI.WizardPages
{
    /// <summary>
    /// Interaction logic for GlobalFilteringWizardPage.xaml
    /// </summary>
    public partial class GlobalFilteringWizardPage : ValidateWizardPage
    {
        public GlobalFilteringWizardPage()
        {
            InitializeComponent();
        }

        private void DatePickerOnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is DatePicker datePicker))
                return;

            // Clearing SelectedDate below raises this handler again with empty text, which returns
            // here.
            if (string.IsNullOrEmpty(datePicker.Text))
                return;

            if (System.Convert.ToDateTime(datePicker.Text) < Constants.MinDate)
                datePicker.SelectedDate = null;
            else if (System.Convert.ToDateTime(datePicker.Text) > Constants.MaxDate)
                datePicker.SelectedDate = null;
        }
    }
}
