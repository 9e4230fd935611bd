/*
 * Represents a search node holding the current SearchRequest, the container searched and the last
 * operation result. After a search, ShowSearchResultMessageIfNeeded either reports errors through
 * the message provider or calls a no-results handler. RemoveFromParent detaches the node from the
 * tree, and setting a SearchRequest clears SkipToken.
 */
using System;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Annotations;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    [UsedImplicitly]
    public class SearchItemViewModel : ItemViewModel
    {
        private const string ID = nameof(SearchItemViewModel);
        private readonly IMessageProvider messageProvider;
        private SearchRequest searchRequest;

        public SearchItemViewModel(IMessageProvider messageProvider)
            : base(true)
        {
            this.messageProvider = messageProvider;
        }

        public void RemoveFromParent()
        {
            // Parent is cleared only when Remove reports that this node was actually in the
            // parent's Children; otherwise the link is left as it was.
            Parent.NullCheck(p =>
            {
                if (p.Children.Remove(this))
                {
                    Parent = null;
                }
            });
        }


        public void ShowSearchResultMessageIfNeeded(bool contentIsEmpty, Action noResultsHandler)
        {
            if (LastOperationResult != null)
            {
                // An Error or WrongParameters status shows its StatusMessage and returns, so the
                // no-results handler is not called in that case; other statuses fall through.
                if (LastOperationResult.Status == OperationStatus.Error || LastOperationResult.Status == OperationStatus.WrongParameters)
                {
                    messageProvider.ShowError(LastOperationResult.StatusMessage, false, false);
                    return;
                }
            }

            // The handler runs only when content is empty, HasMoreResults is false and a handler
            // was given. For example, empty content with more results pending calls nothing.
            if (contentIsEmpty && !HasMoreResults && noResultsHandler != null)
            {
                noResultsHandler.Invoke();
            }
        }

        protected override BitmapSource CreateImage(bool smallIcon)
        {
            return null;
        }

        public override string Name
        {
            get
            {
                return Resources.SearchTitle;
            }
        }

        public override string Id
        {
            get
            {
                return ID;
            }
        }

        public OperationResult<int> LastOperationResult { get; set; }


        public SearchRequest SearchRequest
        {
            get
            {
                return searchRequest;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref searchRequest, value);
                // Runs after every set, even when the same request is assigned and no change is
                // raised.
                SkipToken = null;
            }
        }

        public SearchContainerInfo SearchContainerInfo { get; set; }

        /// <summary>
        /// With parent Id "Home" this gives "Home&gt;Search"; with no parent it gives "&gt;Search".
        /// </summary>
        public override string AutomationId => Parent?.Id + ">Search";

        public override bool IsRenviDexVirtualContainer => true;

        public override bool IsVirtualContainerForDocuments => true;
    }
}
