/*
 * Code-behind for a popup window derived from BasePopupWindow, whose constructor only loads the
 * window's XAML-defined layout.
 */
using System.Windows;
using EO.Wpf;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecuredLinkWindow.xaml
    /// </summary>
    public partial class SecuredLinkWindow : BasePopupWindow
    {
        public SecuredLinkWindow()
        {
            InitializeComponent();
        }
    }
}
