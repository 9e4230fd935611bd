/*
 * Code-behind whose constructor only loads the window's XAML-defined content.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

public partial class SelectProfileWindow
{
    public SelectProfileWindow()
    {
        InitializeComponent();
    }
}
