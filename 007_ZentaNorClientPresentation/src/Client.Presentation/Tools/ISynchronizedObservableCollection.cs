/*
 * A non-generic list that exposes an identifying Guid and a lock object for its items.
 */
using System;
using System.Collections;

namespace ZentaNor.Client.Presentation.Tools
{
    public interface ISynchronizedObservableCollection : IList
    {
        Guid CollectionId { get; }
        object ItemsLock { get; }
    }
}
