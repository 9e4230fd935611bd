/*
 * Event data that pairs a conflict message with the actions a handler can run to resolve that
 * conflict.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.AddIn
{
    public class NDPageSettingsConflictEventArgs : EventArgs
    {
        public IEnumerable<Action> ResolveConflictActions { get; set; }
        public string ConflictMessage { get; set; }
    }
}
