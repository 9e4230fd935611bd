/*
 * Bulk add, remove and replace operations write directly to the inner list. Each operation raises
 * one Reset notification, so bound views refresh once per batch. A null argument throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ZentaNor.Client.Presentation.Tools
{
	public class ObservableRangeCollection<T> : ObservableCollection<T>
	{
		public ObservableRangeCollection()
		{
		}

		public ObservableRangeCollection(IEnumerable<T> collection)
			: base(collection)
		{
		}

		public void AddRange(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}

			foreach (var i in collection)
			{
				Items.Add(i);
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void RemoveRange(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}

			foreach (var i in collection)
			{
				// Removes the first equal occurrence of each given item; items that are not
				// present are skipped.
				Items.Remove(i);
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void Replace(T item)
		{
			// Swaps the whole contents for a single item.
			ReplaceRange(new[] { item });
		}

		public void ReplaceRange(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}

			// Clearing happens before adding, so the result holds exactly the given sequence.
			Items.Clear();
			foreach (var i in collection)
			{
				Items.Add(i);
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
