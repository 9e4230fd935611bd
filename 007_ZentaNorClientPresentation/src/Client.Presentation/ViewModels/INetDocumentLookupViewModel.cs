/*
 * Contract for a lookup dialog view model that searches attribute values within a repository and
 * collects the selected results. It presents search, recent and all-values tabs. It also repeats
 * the ReactiveUI change-notification members, so callers can observe, delay or suppress
 * notifications through this interface alone.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.LookupDialog;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public interface INetDocumentLookupViewModel : IDisposable
    {
        /// <summary>
        /// The optional searchOnStart defaults to false. The other flags set multi-select,
        /// search-page-only mode, showing parents with children and including closed items.
        /// </summary>
        void Initialize(string repositoryId,
            int attributeId,
            string parentKey,
            string name,
            string value,
            bool enableMultiSelect, 
            bool searchPageOnly, 
            bool showParentWithChild, 
            bool isMVP,
            bool includeClosedItem, 
            bool searchOnStart = false);

        /// <summary>
        /// Filter that can be externally added to this lookup. If not null, this lookup will include/exclude everything
        /// that externally added filters specify.
        /// </summary>
        NdFilterViewModel Filter { get; set; }
        bool EnableMultiSelect { get; set; }

        bool CanSelectValue { get; set; }

        List<LookupItem> ResultValues { get; }

        IReactiveCommand<object> SearchLookups { get; set; }

        IReactiveCommand<object> SetMyDefaultSortScope { get; set; }

        IReactiveCommand<object> OnApplyPressed { get; set; }

        int AttributeId { get; set; }

        string RepositoryId { get; set; }

        string ParentKey { get; set; }

        bool IsLoadingData { get; set; }

        string Content { get; set; }

        bool SearchOnStart { get; }

        string InitialValue { get; set; }

        bool IncludeClosedItems { get; }

        ResizableDialogViewModel ResizableDialogViewModel { get;}

        /// <summary>
        /// Tabs holds the tab view models, and the three typed properties below expose the search,
        /// recent and all tabs directly; SelectedTab picks among them.
        /// </summary>
        ObservablRangeCollection<LookupTabViewModel> Tabs { get; }


        SearchLookupTabViewModel SearchLookupsTab { get; }

        RecentLookupTabViewModel RecentLookupsTab { get; }

        AllLookupTabViewModel AllLookupsTab { get; }

        LookupTabViewModel SelectedTab { get; set; }

        System.Windows.Input.ICommand CloseDialogCommand { get; set; }

        /// <summary>
        /// If true, the dialog has been force closed, and no work should
        /// continue on.
        /// </summary>
        bool IsForceClosed { get; set; }

        IResourceContainer ResourcesToRelease { get; }

        IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> Changing { get; }

        IObservable<IReactivePropertyChangedEventArgs<IReactiveObject>> Changed { get; }

        IObservable<Exception> ThrownExceptions { get; }

        /// <summary>
        /// SuppressChangeNotifications and DelayChangeNotifications return IDisposable tokens, and
        /// notifications resume only when the token is disposed. Wrap batch updates in a using
        /// block.
        /// </summary>
        IDisposable SuppressChangeNotifications();

        bool AreChangeNotificationsEnabled();

        IDisposable DelayChangeNotifications();

        event PropertyChangingEventHandler PropertyChanging;

        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
