/*
 * Serves as the base for an activity center list tab: it holds the tab's bindable state and feeds
 * two event-stream messages to handlers on the UI thread. Subclasses supply loading, cancellation
 * and the handling of document-info messages. They also expose the name view models of an
 * envelope, so rename messages can update them. Item changes that may start on other threads go
 * through ModifyItemsCollection, which runs them on the dispatcher held in ItemsDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter.RenameingMessages;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// A document list tab of the activity center: its loading and empty states, and the names of its documents kept up to
    /// date while they are renamed here or elsewhere.
    /// </summary>
    public abstract class BaseNotificationAreaDocumentListViewModel : ViewModelReactiveObject, INotificationAreaDocumentListViewModel
    {
        /// <summary>
        /// The tab starts online, visible and empty, so the watermark text is empty and the empty
        /// state shows until a subclass sets otherwise.
        /// </summary>
        private bool isOnlineMode = true;
        private bool isDocumentCollectionLoading;
        private bool isEmpty = true;
        private bool isVisible = true;
        private string activityCenterTabName;
        private ActivityCenterTab activityCenterTabType;
        private bool showRefreshButton;

        protected BaseNotificationAreaDocumentListViewModel(IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            // Both subscriptions deliver on the UI thread, send handler exceptions to the logger
            // and end when this object is disposed. HandleDocumentInfoMessage is a subclass
            // override, so it runs for messages that arrive after this constructor has subscribed.
            eventStream.Of<DocumentInfoNotificationMessage>()
                .SubscribeUISafe(HandleDocumentInfoMessage, exceptionLogger)
                .DisposeWith(this);

            eventStream.Of<ActivityCenterActualizeDocumentNameMessage>()
                .SubscribeUISafe(ActualizeDocumentNames, exceptionLogger)
                .DisposeWith(this);
        }

        public bool IsOnlineMode
        {
            get => isOnlineMode;
            set => this.RaiseAndSetIfChanged(ref isOnlineMode, value);
        }

        public string ActivityCenterTabName
        {
            get => activityCenterTabName;
            protected set => this.RaiseAndSetIfChanged(ref activityCenterTabName, value);
        }

        public ActivityCenterTab ActivityCenterTabType
        {
            get => activityCenterTabType;
            protected set => this.RaiseAndSetIfChanged(ref activityCenterTabType, value);
        }

        public bool ShowRefreshButton
        {
            get => showRefreshButton;
            protected set => this.RaiseAndSetIfChanged(ref showRefreshButton, value);
        }

        public IReactiveCommand<object> RefreshCommand { get; protected set; }

        public bool IsVisible
        {
            get => isVisible;
            protected set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        public abstract string TabButtonTooltip { get; }

        public bool ShowProgressInHeader => false;

        public bool IsDocumentCollectionLoading
        {
            get => isDocumentCollectionLoading;
            protected set => this.RaiseAndSetIfChanged(ref isDocumentCollectionLoading, value);
        }

        public bool IsEmpty
        {
            get => isEmpty;
            protected set => this.RaiseAndSetIfChanged(ref isEmpty, value);
        }

        /// <summary>
        /// Offline shows the no-connection caption; online shows nothing.
        /// </summary>
        public string OverlayWatermarkText => IsOnlineMode ? string.Empty : Resources.NavigationUnavailableNoConnectionCaption;

        public Dispatcher ItemsDispatcher { get; set; }

        public abstract void StartDocumentsListLoading();

        public abstract void CancelDocumentListLoading();

        public virtual void UpdateEchoExistenceInfo()
        {
        }

        public virtual void SetMaxItemsNumberAndReorderElements(int newMaxItemsNumber)
        {
        }

        /// <summary>
        /// A refresh here is only a new load; an override may do more.
        /// </summary>
        public virtual void RefreshDocumentsList()
        {
            StartDocumentsListLoading();
        }

        /// <summary>
        /// Runs a change of the items on the dispatcher of the view that shows them (at once when there is none).
        /// </summary>
        public void ModifyItemsCollection(Action modifyAction)
        {
            // With no dispatcher, or when already on its thread, the change runs before this
            // method returns. Otherwise BeginInvoke queues it and the method returns at once, so
            // callers must not expect the items to have changed yet.
            if (ItemsDispatcher == null || ItemsDispatcher.CheckAccess())
            {
                modifyAction();
            }
            else
            {
                ItemsDispatcher.BeginInvoke(modifyAction);
            }
        }

        protected abstract void HandleDocumentInfoMessage(DocumentInfoNotificationMessage documentInfoNotificationMessage);

        protected abstract List<DocumentNameViewModel> GetDocumentNameViewModels(string envelopeId);

        /// <summary>
        /// For every name view model of the envelope, the renaming flag is set from the message
        /// first. Then either UpdateOriginalName receives the new name or only Name is set, as the
        /// message's UpdateOriginalName says. An empty list from the subclass changes nothing.
        /// </summary>
        private void ActualizeDocumentNames(ActivityCenterActualizeDocumentNameMessage message)
        {
            foreach (var documentNameViewModel in GetDocumentNameViewModels(message.DocumentEnvelopeId))
            {
                documentNameViewModel.IsRenamingInProgress = message.IsRenamingInProgress;
                if (message.UpdateOriginalName)
                {
                    documentNameViewModel.UpdateOriginalName(message.DocumentName);
                }
                else
                {
                    documentNameViewModel.Name = message.DocumentName;
                }
            }
        }
    }
}
