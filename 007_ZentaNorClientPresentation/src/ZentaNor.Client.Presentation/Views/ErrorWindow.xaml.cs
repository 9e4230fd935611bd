/*
 * Code-behind for an error window that loads its markup and exposes its data context typed as an
 * ErrorViewModel.
 */
using System.Diagnostics.CodeAnalysis;
using ZentaNor.Client.Presentation.ViewModels;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow
    {
        #region Properties

        /// <summary>
        /// Null when the data context is unset or is of another type.
        /// </summary>
        public ErrorViewModel ViewModel => DataContext as ErrorViewModel;

        #endregion Properties

        public ErrorWindow()
        {
            InitializeComponent();
        }
    }
}
