/*
 * Relays offline-mode changes from the client's internal event stream to subscribers of
 * ConnectionModeChangedEvent, passing along each message's offline flag. The constructor sets up
 * the relay, and failures inside it are handed to the exception logger. The query method reads the
 * current mode from the offline mode manager rather than from the last message seen.
 */
using System.Reactive;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Tools;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Extensibility
{
    public class ConnectionModeChangedImpl : IConnectionModeChangedImpl
    {
        public event ConnectionModeChangedEventHandler? ConnectionModeChangedEvent;

        private readonly IEventStream eventStream;
        private readonly IOfflineModeManager offlineModeManager;
        private readonly IExceptionLogger exceptionLogger;

        public ConnectionModeChangedImpl(
            IEventStream eventStream, 
            IOfflineModeManager offlineModeManager, 
            IExceptionLogger exceptionLogger)
        {
            this.eventStream = eventStream;
            this.offlineModeManager = offlineModeManager;
            this.exceptionLogger = exceptionLogger;

            // The subscription is made at construction, so only messages published after this
            // object exists are relayed.
            this.eventStream
                .Of<OfflineModeChangedMessage>()
                .SubscribeUISafe(
                    message =>
            {
                var eventArgs = new ConnectionModeChangedEventArg(message.IsOfflineMode);
                // A message that arrives while no handler is attached is dropped, because the
                // null-conditional invoke does nothing.
                ConnectionModeChangedEvent?.Invoke(this, eventArgs);
            }, exceptionLogger); 
        }

        public bool IsRenviDexInOfflinemode()
        {
            // Asks the manager each time, so the answer is correct even if no change message has
            // arrived yet.
            return this.offlineModeManager.IsOfflineMode();
        } 
    }
}
