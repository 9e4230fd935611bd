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
    /// presentation's view of the explorer's repository browser. The view is made only when the pane gets its data, so that
    /// the pane's type (held in OutlookExplorer's fields) does not need WPF until a pane is shown.
    /// </summary>
    public abstract class OutlookPanel : ADXOlForm
    {
        public void InitializeDataContext(OutlookRepositoryBrowserViewModel viewModel)
        {
            var view = (FrameworkElement)CreateView();
            view.DataContext = viewModel;
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = view });
        }

        /// <summary>The WPF view the pane hosts.</summary>
        protected abstract object CreateView();
    }

    /// <summary>The navigation tree, in the navigation pane.</summary>
    public class NavigationTreePanel : OutlookPanel
    {
        protected override object CreateView() => new Views.NavigationTreePanel();
    }

    /// <summary>The documents of the chosen location, above the mail list.</summary>
    public class DocumentListPanel : OutlookPanel
    {
        protected override object CreateView() => new Views.DocumentListPanel();
    }

    /// <summary>The preview of the chosen document, at the explorer's right.</summary>
    public class DocumentPreviewPanel : OutlookPanel
    {
        protected override object CreateView() => new Views.DocumentPreviewPanel();
    }
}
