using System;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.Common.Models.DbCollections;

namespace ZentaNor.LorsaZa.OutlookAddIn.Interfaces
{
    /// <summary>
    /// An Outlook item (mail, meeting or appointment) as the ndMail add-in tracks it.
    /// </summary>
    public interface IOutlookItem
    {
        void SetOutlookObject(object item);

        bool IsNewItem();

        void ClearCustomProperties(bool saveItem = false);

        void SetNdConversationId(string conversationId, bool saveItem);

        bool IsTrackingValueChanged();

        void InvokePropertyChangedEvent();
    }

    public interface IOutlookItemCreationService
    {
        /// <summary>
        /// Wraps an Outlook item of a supported kind; null for other items.
        /// </summary>
        IOutlookItem CreateInstance(object item);
    }

    public interface IOutlookApplicationService
    {
        /// <summary>
        /// The e-mail address of the Outlook account that delivers to the given store.
        /// </summary>
        string GetOutlookAccountEmailAddress(string storeId);
    }

    public interface IAutoRefreshService
    {
        /// <summary>
        /// Takes the state of the item that a change is measured against.
        /// </summary>
        void Initialize(IOutlookItem item);

        void Subscribe(IOutlookItem item);

        void Unsubscribe(IOutlookItem item);
    }

    public interface IOutlookItemCheckingStateService
    {
        /// <summary>
        /// Saves the state of the item once Outlook has loaded it.
        /// </summary>
        void GettingItemStateTimerStart(Func<bool, bool, Task> updateState);
    }

    public interface IOutlookItemHelper
    {
    }

    public interface IOutlookItemsStateService
    {
        Task AddOrUpdateOutlookItemStateAsync(OutlookItemState outlookItemState);

        Task<OutlookItemState> GetItemStateAsync(Guid id);

        void RemoveOutlookItemState(Guid id, bool doRemovalImmediately);

        bool ShouldItemStateUpdateBeIgnored(Guid id);
    }
}
