/*
 * Appends many items to the inner list and then raises a single Reset notification instead of one
 * notification per item. A null sequence is ignored.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using ZentaNor.Client.Common.Contracts;

namespace ZentaNor.Client.Presentation.Tools
{
	public class ObservablRangeCollection<T> : ObservableCollection<T>
	{
		public void AddRange(IEnumerable<T> collection)
		{
			if (collection == null)
			{
				return;
			}

			foreach (var i in collection)
			{
				Items.Add(i);
			}

			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
