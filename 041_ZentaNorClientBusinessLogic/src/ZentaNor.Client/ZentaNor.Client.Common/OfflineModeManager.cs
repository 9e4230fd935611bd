/*
 * Holds an in-memory offline flag and pushes an OfflineModeChangedMessage to the event stream
 * whenever the flag changes value.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;

namespace ZentaNor.Client.BusinessLogic
{
    public class OfflineModeManager : IOfflineModeManager
    {
        private readonly Common.Contracts.netfx.System.Reactive.IEventStream eventStream;

        private bool isOfflineMode;

        public OfflineModeManager(Common.Contracts.netfx.System.Reactive.IEventStream eventStream)
        {
            this.eventStream = eventStream;
        }

        public bool IsOfflineMode()
        {
            return isOfflineMode;
        }

        public void SwitchOfflineMode(bool isOffline)
        {
            // Setting the same value again pushes no message, so subscribers see only real
            // transitions.
            if (isOfflineMode != isOffline)
            {
                isOfflineMode = isOffline;

                eventStream.Push(new OfflineModeChangedMessage
                {
                    IsOfflineMode = isOfflineMode
                });
            }
        }
    }
}
