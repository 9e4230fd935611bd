/*
 * Builds the HTTP delegating handlers for an upload and turns their send-progress events into
 * version upload progress messages on the event stream. GetHandlers creates two handlers: a
 * request-property handler carrying the envelope id and version number, and a
 * ProgressMessageHandler whose events read those values back from the request. Every handler and
 * the logout subscription is registered in ResourcesToRelease, so Dispose releases whatever
 * DisposeHandlers has not already removed. A semaphore serializes handler creation and logout
 * handling.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Infrastructure.DelegatingHandlers;
using ZentaNor.Rest.Infrastructure.Interfaces;

namespace ZentaNor.Client.BusinessLogic.Rest
{
    public class UploadProgressTracker : IProgressTracker, IHierarchicalDisposable
    {
        private const string RequestPropertyEnvelopeId = "EnvelopeId";
        private const string RequestPropertyVersionNumber = "VersionNumber";

        /// <summary>
        /// With a count of 1, only one of GetHandlers and OnLogout touches recreateHandlers and
        /// handlers at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        private readonly IEventStream eventStream;
 
        private volatile bool recreateHandlers = true;
        private DelegatingHandler[] handlers;

        public UploadProgressTracker(IEventStream eventStream)
        {
            this.eventStream = eventStream;
            ResourcesToRelease = new ResourceContainer();
            eventStream.Of<LogoutMessage>().Subscribe(OnLogout).DisposeWith(this);
        }

        public IResourceContainer ResourcesToRelease { get; }

        private void OnLogout(LogoutMessage logoutMessage)
        {
            semaphore.Wait();
            try
            {
                // A logout marks the handlers to be built again on the next GetHandlers call.
                recreateHandlers = true;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public DelegatingHandler[] GetHandlers(string envelopeId, int versionNumber)
        {
            semaphore.Wait();
            try
            {
                if (recreateHandlers)
                {
                    var requestProperty = new RequestPropertyHandler(new Dictionary<string, object>
                    {
                        { RequestPropertyEnvelopeId, envelopeId },
                        { RequestPropertyVersionNumber, versionNumber }
                    }).DisposeWith(this);

                    // DisposeWith registers each new handler in ResourcesToRelease, so it is
                    // disposed along with the tracker if DisposeHandlers is never called for it.
                    var progressHandler = new ProgressMessageHandler().DisposeWith(this);

                    progressHandler.HttpSendProgress += OnProgressMessageHandlerHttpSendProgress;

                    handlers = new DelegatingHandler[]
                    {
                        requestProperty,
                        progressHandler
                    };
                }

                return handlers;
            }
            catch
            {
                // If building fails, the flag is set so the next call builds afresh, and the
                // exception is rethrown.
                recreateHandlers = true;
                throw;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public void DisposeHandlers(IEnumerable<DelegatingHandler> progressHandlers)
        {
            if (progressHandlers != null)
            {
                foreach (DelegatingHandler handler in progressHandlers)
                {
                    var progressHandler = handler as ProgressMessageHandler;
                    if (progressHandler != null)
                    {
                        // The event is detached before Dispose so the disposed handler no longer
                        // references this tracker's callback.
                        progressHandler.HttpSendProgress -= OnProgressMessageHandlerHttpSendProgress;
                    }

                    handler.Dispose();
                    // The handler is removed from ResourcesToRelease, so the container no longer
                    // holds a handler that has already been disposed.
                    ResourcesToRelease.RemoveResource(handler);
                }
            }
        }

        private void OnProgressMessageHandlerHttpSendProgress(object sender, HttpProgressEventArgs e)
        {
            var requestMessage = sender as HttpRequestMessage;
            if (requestMessage == null) return;

            // Both keys must be present, and the casts expect a string and an int, matching the
            // values GetHandlers stored.
            if (requestMessage.Properties.TryGetValue(RequestPropertyEnvelopeId, out object envelopeId)
                && requestMessage.Properties.TryGetValue(RequestPropertyVersionNumber, out object versionNumber))
            {
                // The third argument is always null; the percentage is taken straight from the
                // progress event.
                eventStream.Push(new VersionUploadProgressNotificationMessage(
                    (string)envelopeId, 
                    (int)versionNumber, 
                    null,
                    e.ProgressPercentage));
            }
        }

        public virtual void Dispose()
        {
            ResourcesToRelease.Dispose();
        }
    }
}
