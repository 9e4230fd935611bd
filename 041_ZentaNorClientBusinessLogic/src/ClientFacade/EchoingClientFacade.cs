/*
 * Routes document-open requests to one of two queue workers: an online worker and an offline
 * worker. Opening by id runs on a background task, logs in first and builds a normalized request.
 * A ready-made request is routed by its IsOfflineRequest flag, while batches and attachments
 * always go to the online worker. Start must run before queued work is processed; it and Stop
 * drive both workers together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Models.Splunk;

namespace ZentaNor.Client.BusinessLogic
{
    public class EchoingClientFacade : IEchoingClientFacade 
    {
	/// <summary>
	/// Passed as-is to the Start of each worker, so each worker receives the same limit separately.
	/// </summary>
	private const int MaxConcurrentDownloads = 9;
        private readonly ObtainDocumentWorker obtainDocumentWorker;
        private readonly OfflineObtainDocumentWorker offlineObtainDocumentWorker;
        private readonly IRequestLoginProvider loginProvider;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public EchoingClientFacade(
            ObtainDocumentWorker obtainDocumentWorker,
            OfflineObtainDocumentWorker offlineObtainDocumentWorker,
            IRequestLoginProvider loginProvider,
            ITaskFactoryHelper taskFactoryHelper)
        {
            this.obtainDocumentWorker = obtainDocumentWorker;
            this.offlineObtainDocumentWorker = offlineObtainDocumentWorker;
            this.loginProvider = loginProvider;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public void OpenDocument(string documentId, OpenAction action, int? versionNumber)
        {
            // The caller returns at once; if TryLogin fails inside the task, nothing is enqueued
            // and the caller gets no signal.
            taskFactoryHelper.StartNew(() =>
            {
                if (!loginProvider.TryLogin())
                {
                    return;
                }

                var request = new ObtainDocumentWorkerRequest
                {
                    Mode = action == OpenAction.Open ? ObtainDocumentMode.Open : ObtainDocumentMode.CheckOut,
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.ZentaNorClickLocalClientFacade,
                    IsPrintRequest = action == OpenAction.Print,
                    Id = EnvelopeExtensions.GetFormattedEnvelope(documentId), //always convert raw legacy id values to Envelope and don't trust the caller
                    Version = versionNumber
                };

                obtainDocumentWorker.Enqueue(request);
            });
        }

        public void OpenDocument(ObtainDocumentWorkerRequest request)
        {
            if (request.IsOfflineRequest)
            {
                offlineObtainDocumentWorker.Enqueue(request);
            }
            else
            {
                obtainDocumentWorker.Enqueue(request);
            }
        }

        public void OpenDocuments(List<ObtainDocumentWorkerRequest> requests)
        {
            // CanEnqueue is checked before each request, and the first false ends the loop, so the
            // rest of the list is dropped. Every accepted request goes to the online worker
            // whatever its IsOfflineRequest flag says.
            foreach (var request in requests.TakeWhile(_ => obtainDocumentWorker.CanEnqueue))
            {
                obtainDocumentWorker.Enqueue(request);
            }
        }


        /// <summary>
        /// No CanEnqueue check here, so every attachment is enqueued even when OpenDocuments would
        /// have stopped.
        /// </summary>
        public void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests)
        {
            foreach (var request in attachmentRequests) // в случае аттачментов пока будем пытаться открыть все.
            {
                obtainDocumentWorker.Enqueue(request);
            }
        }

        public void Start()
        {
            obtainDocumentWorker.Start(MaxConcurrentDownloads);
            offlineObtainDocumentWorker.Start(MaxConcurrentDownloads);
        }

        public void Stop()
        {
            obtainDocumentWorker.Stop();
            offlineObtainDocumentWorker.Stop();
        }
    }
}
