/*
 * Contracts for Activity Center tab view models. The base tab contract covers online mode, name,
 * tab type, visibility, tooltip and a refresh command. The document-list contract adds starting
 * and cancelling list loading, an empty state with watermark text, and a cap on the number of
 * items.
 */
using System;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// Inheriting IItemsDispatcher means a document list also exposes ModifyItemsCollection and a
    /// settable Dispatcher for changes to its items.
    /// </summary>
    public interface INotificationAreaDocumentListViewModel : IItemsDispatcher, INotificationAreaTabViewModel
    {
        bool IsDocumentCollectionLoading { get;}

        bool IsEmpty { get; }

        string OverlayWatermarkText { get; }

        void StartDocumentsListLoading();

        void UpdateEchoExistenceInfo();

        void CancelDocumentListLoading();

        void SetMaxItemsNumberAndReorderElements(int newMaxItemsNumber);
    }

    /// <summary>
    /// Extends IDisposable, so whoever owns a tab should dispose it when the tab is discarded.
    /// </summary>
    public interface INotificationAreaTabViewModel : IDisposable
    {
        bool IsOnlineMode { get; set; }

        string ActivityCenterTabName { get; }

        ActivityCenterTab ActivityCenterTabType { get; }

        bool ShowRefreshButton { get; }

        IReactiveCommand<object> RefreshCommand { get; }

        bool IsVisible { get; }

        string TabButtonTooltip { get; }

        bool ShowProgressInHeader { get; }
    }
}
