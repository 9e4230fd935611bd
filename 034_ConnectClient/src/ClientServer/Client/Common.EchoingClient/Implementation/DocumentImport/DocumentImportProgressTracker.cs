/*
 * Reports document import upload progress by attaching a ProgressMessageHandler to outgoing HTTP
 * calls and turning its send-progress events into DocumentUploadProgressChanged events. The item
 * id and size are not passed to the handler; they are read from the REST API context captured when
 * progress fires, so callers must store them under EntityIdProperty and EntityFileSizeProperty
 * first. Handlers from GetHandlers should be returned to DisposeHandlers, which unsubscribes and
 * disposes them.
 */
namespace ZentaNor.Client.DocumentImport
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using Contexts.Interfaces;
    using ZentaNor.DocumentImport.Contracts.EventArgs;
    using ZentaNor.DocumentImport.Interfaces;
    using Rest.Infrastructure.Interfaces;
    using EventArgs = System.Net.Http.Handlers.HttpProgressEventArgs;

    public class DocumentImportProgressTracker : IProgressTracker
    {
        /// <summary>
        /// Context property key under which the uploading item's Guid is expected.
        /// </summary>
        public const string EntityIdProperty = "EntityIdProperty";

        /// <summary>
        /// Context property key under which the item's size in bytes, as a long, is expected.
        /// </summary>
        public const string EntityFileSizeProperty = "EntityFileSizeProperty";

        private readonly IContextManager<IRestApiContext> contextManager;

        private readonly IDocumentImportEventManager eventManager;

        public DocumentImportProgressTracker(IContextManager<IRestApiContext> contextManager, IDocumentImportEventManager eventManager)
        {
            this.contextManager = contextManager;
            this.eventManager = eventManager;
        }

        /// <summary>
        /// Each call builds a new handler subscribed to this tracker, so one tracker can serve
        /// several requests at once.
        /// </summary>
        public DelegatingHandler[] GetHandlers(string envelopeId, int versionNumber)
        {
            var progressMessageHandler = new System.Net.Http.Handlers.ProgressMessageHandler();
            progressMessageHandler.HttpSendProgress += OnProgressMessageHandlerHttpSendProgress;
            return new DelegatingHandler[] { progressMessageHandler };
        }

        public void DisposeHandlers(IEnumerable<DelegatingHandler> progressHandlers)
        {
            if (progressHandlers != null)
            {
                foreach (var progressHandler in progressHandlers)
                {
                    // Only ProgressMessageHandler instances are unsubscribed, but every handler in
                    // the list is disposed; a null list is ignored.
                    if (progressHandler is System.Net.Http.Handlers.ProgressMessageHandler progressMessageHandler)
                    {
                        progressMessageHandler.HttpSendProgress -= OnProgressMessageHandlerHttpSendProgress;
                    }

                    progressHandler.Dispose();
                }
            }
        }

        private void OnProgressMessageHandlerHttpSendProgress(object sender, EventArgs e)
        {
            // The context is captured on the thread raising progress, which is how the event is
            // tied to the right item.
            IContext context = contextManager.CaptureContext();
            var itemId = context?.GetProperty<Guid>(EntityIdProperty);
            // With no captured context both values are null, so no event is raised.
            var itemSize = context?.GetProperty<long>(EntityFileSizeProperty);
            // Only the id is checked; itemSize.Value assumes the size was stored alongside the id.
            if (itemId != null)
            {
                eventManager.RaiseDocumentUploadProgressChanged(new DocumentUploadProgressChangedEventArgs
                {
                    ItemId = itemId.Value,
                    ItemSize = itemSize.Value,
                    ProgressPercentage = e.ProgressPercentage
                });
            }
        }
    }
}
