/*
 * Holds one callback for unsaved-changes results: SetHandler replaces any earlier one, and
 * RaiseEvent passes the arguments to it, doing nothing while no handler is set.
 */
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class UnsavedChangesEventsHelper : IUnsavedChangesEventsHelper
    {
        private Action<UnsavedChangesResultEventArgs> handler = null;

        public void RaiseEvent(UnsavedChangesResultEventArgs args)
        {
            handler?.Invoke(args);
        }

        public void SetHandler(Action<UnsavedChangesResultEventArgs> handler)
        {
            this.handler = handler;
        }
    }
}
