/*
 * Code-behind for a problem report window; its constructor only loads the markup, leaving
 * behaviour to that markup and its bindings.
 */
using System.Windows;
using System.Windows.Input;
using ZentaNor.Client.Presentation.ViewModels;
using Cursors = System.Windows.Input.Cursors;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ReportProblemWindow.xaml
    /// </summary>
    public partial class ReportProblemWindow
    {
        public ReportProblemWindow()
        {
            InitializeComponent();
        }
    }
}
