/*
 * Makes the dialog topmost while it loads and clears this once its content has rendered. The
 * dialog comes to the front when first shown but is not kept above other windows afterwards.
 */
using System;
using System.Windows;
using ZentaNor.SyncClient.Infrastructure.Helpers;
using ZentaNor.SyncClient.ViewModels;

namespace ZentaNor.SyncClient.Views
{
    public partial class RansomwareDialog
    {
        public RansomwareDialog()
        {
            InitializeComponent();
        }

        private void RansomwareDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            Topmost = true;
        }

        private void RansomwareDialog_OnContentRendered(object sender, EventArgs e)
        {
            Topmost = false;
        }
    }
}
