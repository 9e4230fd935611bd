/*
 * Code-behind for the settings window; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using ZentaNor.SyncClient.Infrastructure;
using ZentaNor.SyncClient.ViewModels;

namespace ZentaNor.SyncClient.Views
{
    public partial class SettingsWindow
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
