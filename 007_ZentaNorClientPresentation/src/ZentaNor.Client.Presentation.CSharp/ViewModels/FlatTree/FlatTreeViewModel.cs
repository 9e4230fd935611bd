/*
 * Shows a tree as one flat list, Items, in which an expanded row's children sit directly below it.
 * Items_CollectionChanged gives each row a subscription on IsExpanded. When IsExpanded changes, a
 * thread-pool task runs either the expand path or the collapse path. Expanding lets the subclass
 * fill Children, copies those children into Items below the parent, and then mirrors later changes
 * to Children into Items. Every change to Items goes through ModifyItemsCollection, which moves it
 * onto ItemsDispatcher when needed, and is made under Items.ItemsLock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.FlatTree
{
	public abstract partial class FlatTreeViewModel<TItem> : ViewModelReactiveObject, IItemsDispatcher where TItem : FlatTreeItemViewModel<TItem>
	{
		protected readonly IExceptionLogger exceptionLogger;
		/// <summary>
		/// Each new expand subscription captures this token; once it is cancelled, IsExpanded
		/// changes on those rows are filtered out.
		/// </summary>
		protected CancellationTokenSource ItemsLoadingCancellationToken;
		/// <summary>
		/// Holds, per item, the source for the latest expand-subfolders run, so that a new request
		/// for the same item can cancel the earlier one.
		/// </summary>
		protected ConcurrentDictionary<object, CancellationTokenSource> ExpandSubfoldersCancellationSources;
		/// <summary>
		/// Makes cancelling the old source and storing the new one a single step, so two concurrent
		/// requests for one item cannot both keep a live source.
		/// </summary>
		protected object CreateExpandSubfoldersCancellationSourceLock;
		/// <summary>
		/// Holds one IsExpanded subscription per row, keyed by the row; it is disposed when the row
		/// leaves Items.
		/// </summary>
		private ConcurrentDictionary<object, IDisposable> expandSubscriptions;

		public SynchronizedObservableCollection<FlatTreeItemViewModel<TItem>> Items { get; set; }

		public IReactiveCommand<object> ItemExpanded { get; set; }

		public IReactiveCommand<object> ItemCollapsed { get; set; }

		public IReactiveCommand<object> MouseClick { get; set; }

		public IReactiveCommand<object> MouseDoubleClick { get; set; }

		public IReactiveCommand<object> SelectItemCommand { get; set; }

		public IReactiveCommand<object> ExpandSubfoldersCommand { get; set; }

		public Dispatcher ItemsDispatcher { get; set; }

		private void ExpandSubfolders(object item)
		{
			OnExpandSubfolders(item);
		}

		/// <summary>
		/// Cancels and disposes any earlier source for the item, then creates a new one; when a
		/// caller token is given the new source is linked to it, so cancelling either one stops the
		/// run.
		/// </summary>
		protected void OnExpandSubfolders(object item, CancellationToken? token = null)
		{
			CancellationTokenSource cancellationSource;
			lock (CreateExpandSubfoldersCancellationSourceLock)
			{
				if (ExpandSubfoldersCancellationSources.TryGetValue(item, out cancellationSource))
				{
					cancellationSource.Cancel();
					cancellationSource.Dispose();
				}
				cancellationSource = !token.HasValue ? new CancellationTokenSource() : CancellationTokenSource.CreateLinkedTokenSource(token.Value);
				ExpandSubfoldersCancellationSources.AddOrUpdate(item, _ => cancellationSource, (_, __) => cancellationSource);
			}

			// Runs outside the lock, so a long subfolder load does not block requests for other
			// items.
			OnExpandSubfoldersInternal(item, cancellationSource.Token);
		}

		protected abstract void OnExpandSubfoldersInternal(object item, CancellationToken cancellationToken);

		/// <summary>
		/// Add and Replace attach expand subscriptions and Remove and Replace release them; Move is
		/// ignored because subscriptions are keyed by row, not by position.
		/// </summary>
		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (var viewModel in e.NewItems.OfType<FlatTreeItemViewModel<TItem>>())
					{
						CreateExpandedSubscription(viewModel, ItemsLoadingCancellationToken?.Token ?? default);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (var viewModel in e.OldItems.OfType<FlatTreeItemViewModel<TItem>>())
					{
						OnItemRemove(viewModel);
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					var newItems = e.NewItems.OfType<FlatTreeItemViewModel<TItem>>();
					foreach (var viewModel in newItems)
					{
						CreateExpandedSubscription(viewModel, ItemsLoadingCancellationToken?.Token ?? default);
					}

					var oldItems = e.OldItems.OfType<FlatTreeItemViewModel<TItem>>();
					foreach (var viewModel in oldItems)
					{
						OnItemRemove(viewModel);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					// Reset carries no OldItems, so every subscription is dropped; ToList takes a
					// snapshot before disposing.
					foreach (var disposable in expandSubscriptions.ToList())
					{
						disposable.Value.Dispose();
					}
					expandSubscriptions.Clear();
					break;
				case NotifyCollectionChangedAction.Move:
					break;
			}
		}

		/// <summary>
		/// If the removed row was selected and asks for it, selection moves to its nearest ancestor
		/// still shown, and the row itself is deselected.
		/// </summary>
		private void OnItemRemove(FlatTreeItemViewModel<TItem> item)
		{
			if (item.IsSelected && item.SelectParentOnRemove)
			{
				var parent = GetClosestParent(item);
				if (parent != null)
				{
					SelectItemCommand.Execute(parent);
				}
				item.IsSelected = false;
			}

			expandSubscriptions.TryRemove(item, out var disposable);
			disposable?.Dispose();
		}

		/// <summary>
		/// Climbs Parent recursively past ancestors not in Items; for example, with the parent
		/// hidden and the grandparent shown, it returns the grandparent, and null when the chain
		/// runs out.
		/// </summary>
		private FlatTreeItemViewModel<TItem> GetClosestParent(FlatTreeItemViewModel<TItem> item)
		{
			var parent = item.Parent;
			if (parent != null)
			{
				if (!Items.Contains(parent))
				{
					return GetClosestParent(parent);
				}
				else
				{
					return parent;
				}
			}
			else
			{
				return null;
			}
		}

		private void CreateExpandedSubscription(FlatTreeItemViewModel<TItem> item, CancellationToken cancellationToken)
		{
			ModifyItemsCollection(() =>
			{
				lock (Items.ItemsLock)
				{
					// WhenAnyValue also emits the current value, so a row that is added already
					// expanded is expanded at once.
					var disposable = item.WhenAnyValue(i => i.IsExpanded)
						.Where(_ => item.IsExpanderVisible && !cancellationToken.IsCancellationRequested)
						.SubscribeSafe(expanded =>
						{
							// Loading runs on the thread pool so it does not block the UI thread;
							// a token that is already cancelled keeps the delegate from starting.
							Task.Run(() =>
							{
								if (expanded)
								{
									OnItemExpanded(item, cancellationToken);
								}
								else
								{
									OnItemCollapsed(item);
								}
							}, cancellationToken);
						}, exceptionLogger);

					expandSubscriptions.TryAdd(item, disposable);
				}
			});
		}

		protected abstract void OnItemExpandedInternal(object obj, CancellationToken cancellationToken);

		/// <summary>
		/// The subclass fills Children first, then the existing children are shown, then later
		/// Children changes are followed; detaching before attaching keeps a repeated expand from
		/// adding the handler twice.
		/// </summary>
		private void OnItemExpanded(object obj, CancellationToken cancellationToken)
		{
			if (obj is FlatTreeItemViewModel<TItem> item)
			{
				ModifyItemsCollection(() =>
				{
					lock (Items.ItemsLock)
					{
						OnItemExpandedInternal(obj, cancellationToken);
						if (item.Children.Count > 0)
						{
							ShowChildItems(item);
						}

						if (item.Children != null)
						{
							item.Children.CollectionChanged -= ChildItemsOnCollectionChanged;
							item.Children.CollectionChanged += ChildItemsOnCollectionChanged;
						}
					}
				});
			}
		}

		private object childCollectionLock;

		/// <summary>
		/// Mirrors changes to a parent's Children into Items; the parent is taken from the first
		/// new or old item.
		/// </summary>
		private void ChildItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			lock (childCollectionLock)
			{
				var collection = sender as ISynchronizedObservableCollection;
				var newItems = e.NewItems?.OfType<FlatTreeItemViewModel<TItem>>();
				var oldItems = e.OldItems?.OfType<FlatTreeItemViewModel<TItem>>();

				var parentItem = newItems?.FirstOrDefault()?.Parent ?? oldItems?.FirstOrDefault()?.Parent;

				if (collection != null)
				{
					if (newItems != null)
					{
						foreach (var item in newItems)
						{
							ModifyItemsCollection(() =>
							{
								lock (Items.ItemsLock)
								{
									// Position inside Children becomes a row offset below the
									// parent, which counts rows of expanded earlier siblings.
									var index = collection.IndexOf(item);
									InsertItem(parentItem, item, GetChildOffset(parentItem, item, index));
								}
							});
						}
					}

					if (oldItems != null)
					{
						ModifyItemsCollection(() =>
						{
							lock (Items.ItemsLock)
							{
								foreach (var item in oldItems)
								{
									Items.Remove(item);
								}
							}
						});
					}

					// On Reset, finds the shown parent whose Children raised the event and removes
					// its rows from Items.
					if (e.Action == NotifyCollectionChangedAction.Reset)
					{
						ModifyItemsCollection(() =>
						{
							FlatTreeItemViewModel<TItem> shownParent;
							lock (Items.ItemsLock)
							{
								shownParent = Items.FirstOrDefault(i => i.Parent != null && ReferenceEquals(i.Parent.Children, sender))?.Parent;
							}

							if (shownParent != null)
							{
								HideChildItems(shownParent);
							}
						});
					}
				}
			}
		}

		/// <summary>
		/// Removes the item first so it is never listed twice, then puts it at parent index + 1 +
		/// offset, for example parent at 3 with offset 2 gives 6; positions past the end append.
		/// </summary>
		private void InsertItem(FlatTreeItemViewModel<TItem> parent, FlatTreeItemViewModel<TItem> item, int offset)
		{
			ModifyItemsCollection(() =>
			{
				lock (Items.ItemsLock)
				{
					int parentItemIndex = Items.IndexOf(parent);
					if (Items.IndexOf(item) >= 0)
					{
						Items.Remove(item);
					}

					int itemOffsetIndex = parentItemIndex + 1 + offset;
					if (itemOffsetIndex >= Items.Count)
					{
						Items.Add(item);
					}
					else
					{
						Items.Insert(itemOffsetIndex, item);
					}
				}
			});
		}

		/// <summary>
		/// Walks the rows below the parent, counting direct children until childIndex of them are
		/// passed, and counting deeper descendants as well; it stops at the first row outside the
		/// parent's subtree. Example: parent at 0 followed by A, A1 (child of A) and B, with
		/// childIndex 1: A gives offset 1, A1 gives 2, and B breaks, so the new row goes to index
		/// 3, before B.
		/// </summary>
		private int GetChildOffset(FlatTreeItemViewModel<TItem> parent, FlatTreeItemViewModel<TItem> item, int childIndex)
		{
			int offset = 0;
			int passed = 0;
			for (int i = Items.IndexOf(parent) + 1; i < Items.Count; i++)
			{
				var row = Items[i];
				if (row == item)
				{
					// The row being placed is skipped, so its current position is not counted.
					continue;
				}
				if (row.Parent == parent)
				{
					if (passed == childIndex)
					{
						break;
					}
					passed++;
				}
				else
				{
					var ancestor = row.Parent;
					while (ancestor != null && ancestor != parent)
					{
						ancestor = ancestor.Parent;
					}
					if (ancestor == null)
					{
						break;
					}
				}
				offset++;
			}
			return offset;
		}

		/// <summary>
		/// Inserts each child at offset 0 in reverse order; children [A,B,C] go in as C, then B,
		/// then A, which ends as A,B,C under the parent.
		/// </summary>
		private void ShowChildItems(FlatTreeItemViewModel<TItem> parent)
		{
			lock (childCollectionLock)
			{
				ModifyItemsCollection(() =>
				{
					var children = parent.Children.ToList();
					children.Reverse();
					foreach (var child in children)
					{
						ModifyItemsCollection(() => InsertItem(parent, child, 0));
					}
				});
			}
		}

		protected abstract void OnItemCollapsedInternal(object obj);

		/// <summary>
		/// Removes the direct children in reverse order and recursively hides the rows of any
		/// expanded child; the snapshot and each removal take the lock separately.
		/// </summary>
		private void HideChildItems(FlatTreeItemViewModel<TItem> item)
		{
			ModifyItemsCollection(() =>
			{
				List<FlatTreeItemViewModel<TItem>> childItems;
				lock (Items.ItemsLock)
				{
					childItems = Items.Where(i => i.Parent == item).ToList();
				}

				childItems.Reverse();
				foreach (var childItem in childItems)
				{
					lock (Items.ItemsLock)
					{
						Items.Remove(childItem);
					}

					if (childItem.IsExpanderVisible && childItem.IsExpanded)
					{
						HideChildItems(childItem);
					}
				}
			});
		}

		/// <summary>
		/// Modify collection in right thread. In case of tree ViewModel - in UI thread
		/// </summary>
		public void ModifyItemsCollection(Action modifyAction)
		{
			// With no dispatcher, or when already on its thread, the action runs at once;
			// otherwise BeginInvoke queues it, and the caller goes on before the change happens.
			if (!(ItemsDispatcher?.CheckAccess() ?? true))
			{
				ItemsDispatcher.BeginInvoke(modifyAction);
			}
			else
			{
				modifyAction();
			}
		}

		/// <summary>
		/// Disposes every expand subscription and drops the loading token reference.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			foreach (var subscription in expandSubscriptions)
			{
				subscription.Value?.Dispose();
			}

			expandSubscriptions.Clear();
			ItemsLoadingCancellationToken = null;
		}
	}
}
