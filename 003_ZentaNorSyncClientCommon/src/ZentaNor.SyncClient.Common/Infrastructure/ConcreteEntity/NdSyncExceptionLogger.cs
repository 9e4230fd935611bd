/*
 * Sends every exception both to the base ExceptionLogger and to the action logger. Whatever
 * publishing flags a caller passes, the base logger is called with false for both.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncExceptionLogger : ExceptionLogger
    {
        private readonly IActionLogger actionLogger;

        public NdSyncExceptionLogger(
            IMessageProvider messageProvider, 
            IEventStream globalEvents, 
            IActionLogger actionLogger,
            ZentaNor.Client.Common.Contracts.Interfaces.IEnvironmentHelper environmentHelper)
            : base(messageProvider, globalEvents, environmentHelper)
        {
            this.actionLogger = actionLogger;
        }

        public override void Log(System.Exception e, bool tryPublishToSplunk = true, bool forcePublishToSplunkIgnoreSettings = false)
        {
            // Both flags are overridden with false here, so callers cannot turn publishing on
            // through this logger.
            base.Log(e, false, false);
            actionLogger.Log(e);
        }

        public override void Log(System.Exception exception)
        {
            // Goes through the override above rather than straight to the base.
            Log(exception, false, false);
            actionLogger.Log(exception);
        }
    }
}
