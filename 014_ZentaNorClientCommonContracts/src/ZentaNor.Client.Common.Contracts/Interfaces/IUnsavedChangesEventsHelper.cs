/*
 * Raises unsaved-changes result events to a handler supplied through SetHandler.
 */
using System;

using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IUnsavedChangesEventsHelper
    {
        void RaiseEvent(UnsavedChangesResultEventArgs args);

        void SetHandler(Action<UnsavedChangesResultEventArgs> handler);
    }
}
