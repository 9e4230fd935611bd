/*
 * Supplies the sections of a document details panel as an observable collection.
 */
using System.Collections.ObjectModel;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    public interface IPanelSectionProvider
    {
        ObservableCollection<PanelSectionViewModel> GetSections();
    }
}
