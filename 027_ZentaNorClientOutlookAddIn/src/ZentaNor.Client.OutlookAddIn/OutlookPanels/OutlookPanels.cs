using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using ObroVik.OL;
using ZentaNor.Client.Presentation.ViewModels;
using Views = ZentaNor.Client.Presentation.Views.OutlookPanels;

namespace ZentaNor.Client.OutlookAddIn.OutlookPanels
{
    /// <summary>
    /// A ZentaNor pane that Add-in Express shows in an Outlook explorer (see ThisAddIn.FormsManager_OnInitialize): it hosts the
    /// presentation's view of the explorer's repository browser.
    /// </summary>
    public class OutlookPanel<TView> : ADXOlForm where TView : FrameworkElement, new()
    {
        public void InitializeDataContext(OutlookRepositoryBrowserViewModel viewModel)
            => Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new TView { DataContext = viewModel } });
    }

    /// <summary>The navigation tree, in the navigation pane.</summary>
    public class NavigationTreePanel : OutlookPanel<Views.NavigationTreePanel>
    {
    }

    /// <summary>The documents of the chosen location, above the mail list.</summary>
    public class DocumentListPanel : OutlookPanel<Views.DocumentListPanel>
    {
    }

    /// <summary>The preview of the chosen document, at the explorer's right.</summary>
    public class DocumentPreviewPanel : OutlookPanel<Views.DocumentPreviewPanel>
    {
    }
}
