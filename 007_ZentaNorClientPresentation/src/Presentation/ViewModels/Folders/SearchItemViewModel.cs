/*
 * Runs a search for the current SearchRequest under the parent's id and exposes the hits as child
 * nodes. Results are paged by a skip token. Each fetch records the outcome in lastOperationResult,
 * which ShowSearchResultMessageIfNeeded reads afterwards to pick an error or a "no results"
 * message. So a fetch has to run before that method is called. Setting a new SearchRequest clears
 * the skip token, so the next full fetch starts from the first page.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class SearchItemViewModel : ItemViewModel
	{
		private const string ID = "SearchItemViewModel";

		private readonly INdFileExplorerAdapter adapter;
		private readonly IMessageProvider messageProvider;
		private readonly ITaskFactoryHelper taskFactoryHelper;
		private SearchRequest searchRequest;
		/// <summary>
		/// Written by every GetChildrenModels run that gets past the parent check. Status comes
		/// from the adapter call and Result from the hit count, or 0 if there was no result.
		/// </summary>
		private OperationResult<int> lastOperationResult;

		public SearchItemViewModel(IUnityContainer container,
									INdFileExplorerAdapter adapter,
									IMessageProvider messageProvider,
									ITaskFactoryHelper taskFactoryHelper) : base(container, adapter, null, null)
		{
			this.adapter = adapter;
			this.messageProvider = messageProvider;
			this.taskFactoryHelper = taskFactoryHelper;
		}

		public void RemoveFromParent()
		{
			// Parent is cleared only if this node was actually removed from the parent's Children.
			Parent.NullCheck(
				p =>
				{
					if (p.Children.Remove(this))
					{
						Parent = null;
					}
				});
		}

		public void ShowSearchResultMessageIfNeeded(IEnumerable<ItemViewModel> loadedContent)
		{
			// Reads lastOperationResult, which stays null until a fetch has reached the adapter. A
			// Cancelled status or a critical error shows the stored status message; other statuses
			// fall through to the empty check.
			if (lastOperationResult.Status == OperationStatus.Cancelled || lastOperationResult.Status == OperationStatus.OperationFailedWithCriticalError)
			{
				messageProvider.ShowError(lastOperationResult.StatusMessage);
			}
			else if(!loadedContent.Any() && !HasMoreResults)
			{
				messageProvider.ShowInformation(Resources.SearchNoResults);
			}
		}

		protected override Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId)
		{
			return taskFactoryHelper.StartNew(() =>
			{
				// The parent's Id is the client id for the search. A node without a parent, or
				// with a null parent id, returns null without contacting the adapter.
				var clientId = Parent.NullCheck(p => p.Id);
				if (clientId == null)
				{
					return null;
				}
				// The stored SkipToken is sent only for full-content fetches; container-only
				// fetches always pass an empty token.
				var result = adapter.Search(clientId, SearchRequest, includeNonContainerItems ? SkipToken : string.Empty, !includeNonContainerItems, DocumentTypeFilter, operationId);
				// Recorded before the status checks, so even a cancelled or empty call leaves its
				// status for ShowSearchResultMessageIfNeeded.
				lastOperationResult = new OperationResult<int>(result, 0);
				if (result.Status == OperationStatus.IntentionallyCanceled)
				{
					// An intentional cancel is raised as OperationCanceledException, which ends
					// the task instead of returning a list.
					throw new OperationCanceledException();
				}
				if (!result.HasResult)
				{
					return null;
				}
				var search = result.Result;
				// Item2 holds the hits, and its count replaces the 0 placeholder. For example, 25
				// hits give Result 25.
				lastOperationResult.Result = search.Item2.Count;
				// Paging state moves only on full-content fetches. A blank Item1 sets
				// HasMoreResults to false; "next" sets it to true.
				if (includeNonContainerItems)
				{
					SkipToken = search.Item1;
					HasMoreResults = !string.IsNullOrWhiteSpace(SkipToken);
				}
				return search.Item2;
			});
		}

		public override Task<List<ItemViewModel>> GetDirectoryContent(bool includeNonContainerItems,
																	bool skipChildren = false,
																	bool order = true,
																	string operationId = null)
		{
			// When non-container items are requested, skipChildren is forced to true; otherwise
			// the caller's value is kept.
			return base.GetDirectoryContent(includeNonContainerItems, includeNonContainerItems || skipChildren, order, operationId);
		}

		protected override BitmapSource CreateImage(bool smallIcon)
		{
			return null;
		}

		public override string Name
		{
			get { return Resources.SearchTitle; }
		}

		public override string Id
		{
			get { return ID; }
		}

		public SearchRequest SearchRequest
		{
			get { return searchRequest; }
			set
			{
				this.RaiseAndSetIfChanged(ref searchRequest, value);
				// Runs after every assignment, even one with an unchanged value, so the next fetch
				// always restarts at the first page.
				SkipToken = null;
			}
		}
	}
}
