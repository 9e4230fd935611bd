/*
 * Watches local documents whose download or echoing is denied by DLP rules, and removes their
 * local copies once the files are closed. StartTrackingChangesIfNeeded checks both rules on a
 * background task. If either rule is denied, the document is flagged, saved through the document
 * manager and added to trackingList after a two-second delay. A 5000 ms timer takes a snapshot of
 * trackingList and hands each document whose file is no longer open to HandleClosedDocument, which
 * uploads pending changes, checks writable documents in and calls the delegate given to
 * InitDLPManager. InitDLPManager must run first, because it creates the list and the timer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ZentaNor.NdClick.Contracts.Models;
using LocalDocumentList = ZentaNor.NdClick.Contracts.Models.LocalDocumentList;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using REST = ZentaNor.Rest.Contracts;
using System.Collections.Concurrent;
using System;

namespace ZentaNor.NdClickServer.Infrastructure.Implementations
{
    public class DLPManager : IDLPManager
    {
        private readonly IApiClient apiClient;
        private readonly IDocumentManager documentManager;
        private readonly IDocumentFunctions documentFunctions;
        private readonly INdClickLogger logger;

        /// <summary>
        /// Created once by InitDLPManager; it stops itself when a tick finds trackingList empty and
        /// is started again when a document is added.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Set true when the timer is created and false when a tick finds nothing to track;
        /// StartTrackingDocumentState reads it to decide whether to restart the timer.
        /// </summary>
        private bool isTimerRunning = false;
        /// <summary>
        /// Documents under watch, keyed by the current list's key built from EnvId, DocNum and
        /// Version; null until InitDLPManager runs.
        /// </summary>
        private ConcurrentDictionary<string, LocalDocument> trackingList;
        /// <summary>
        /// Keys already handed to HandleClosedDocument. That handler keeps running after its awaits
        /// while later ticks fire, so claiming a key here stops the same document from being
        /// handled twice.
        /// </summary>
        private readonly ConcurrentDictionary<string, LocalDocument> handlingList = new ConcurrentDictionary<string, LocalDocument>();


        public DLPManager(
            IApiClient apiClient,
            IDocumentManager documentManager,
            IDocumentFunctions documentFunctions,
            INdClickLogger logger)
        {
            this.apiClient = apiClient;
            this.documentManager = documentManager;
            this.documentFunctions = documentFunctions;
            this.logger = logger;
        }

        /// <summary>
        /// Deletes a document's local copy once it is closed. InitDLPManager assigns it only while
        /// it is still null.
        /// </summary>
        public Func<LocalDocument, bool> RemoveDLPDocument { get; set; }

        /// <summary>
        /// Each step runs only when its target is still null, so repeated calls keep the first
        /// delegate, list and timer.
        /// </summary>
        public void InitDLPManager(Func<LocalDocument, bool> deleteMethod)
        {
            if (RemoveDLPDocument == null) RemoveDLPDocument = deleteMethod;
            if (trackingList == null) trackingList = new ConcurrentDictionary<string, LocalDocument>();
            if (timer == null)
            {
                timer = new System.Timers.Timer();
                timer.Interval = 5000;
                timer.Elapsed += AnalyzeDocumentsState;
                timer.Enabled = true;
                isTimerRunning = true;
            }
        }

        public void StartTrackingChangesIfNeeded(LocalDocument document)
        {
            // Returns at once; the rule check runs on a task that nobody awaits, so the caller
            // never sees its outcome.
            new Task(() => CheckDLPRules(document)).Start();
        }

        private void CheckDLPRules(LocalDocument doc)
        {
            var envId = doc.Info.EnvId;
            var repositoryGuid = doc.Info.Locations?.Repositories.FirstOrDefault()?.Guid;
            // Without an environment id no rule can be checked, so the document is left untracked.
            if(string.IsNullOrEmpty(envId)) return;
            // When the stored info names no repository, the document info is fetched again and its
            // locations are written back to doc.Info, where the later upload also reads the
            // repository GUID.
            if (string.IsNullOrEmpty(repositoryGuid))
            {
            	logger.Debug("DLP Manager found missed repository ID, will make a call to get it");
                var optionalAttributes = new List<REST.Enums.V2.OptionalAttributes>
                {
                    REST.Enums.V2.OptionalAttributes.Locations,
                    REST.Enums.V2.OptionalAttributes.Status,
                    REST.Enums.V2.OptionalAttributes.Versions,
                    REST.Enums.V2.OptionalAttributes.Permissions,
                };

                // Blocks on the call. The id joins DocId and DocNum with a pipe, so DocId "X" with
                // DocNum 42 is sent as "X|42".
                var response = apiClient.Document.GetDocumentInfo($"{doc.Info.DocId}|{doc.Info.DocNum}", optionalAttributes, null).Result;
                repositoryGuid = response.Locations?.Repositories.FirstOrDefault()?.Guid;
                doc.Info.Locations = response.Locations;
            }

            try
            {
                // Both rules are checked for the same version and repository, blocking on each
                // result in turn.
                var echoDownloadEnabled = apiClient.Dlp.CheckDlpRule(
                    envId,
                    doc.Version,
                    docNum: doc.Info.DocNum,
                    repositoryGuid: repositoryGuid,
                    action: REST.Enums.V2.DlpRules.DocumentVersionDownload).Result;

                var echoingEnabled = apiClient.Dlp.CheckDlpRule(
                    envId,
                    doc.Version,
                    docNum: doc.Info.DocNum,
                    repositoryGuid: repositoryGuid,
                    action: REST.Enums.V2.DlpRules.EchoDocument).Result;

                // Tracking starts when either action is denied; only a document with both actions
                // allowed is left alone.
                if (!echoDownloadEnabled || !echoingEnabled)
                {
                    logger.Debug($"{doc.Location} DLPManager detected as dlp download or dlp echoing prohibited and start tricking it");
                    StartTrackingDocumentState(doc);
                    // HandleClosedDocument deletes only documents carrying this flag, and Save
                    // persists it right away.
                    doc.DLPProhibited = true;
                    documentManager.Save();
                }
            }
            catch (Exception e)
            {
                // Errors from the rule checks are logged here, and a document whose check failed
                // is not tracked.
                logger.Error(e, "DLPManager failed to check rules.");
            }
        }

        private void StartTrackingDocumentState(LocalDocument doc)
        {
            // The key comes from the current host and user's list, the same way every removal
            // later builds it.
            string key = documentManager.GetCurrentDocumentList().CreateDocumentKey(doc.EnvId, doc.DocNum, doc.Version);
            // Only an existing entry stops the add. A second call made during another call's
            // two-second wait still passes here, and the later TryAdd then keeps the first entry.
            if (trackingList.TryGetValue(key, out _))
            {
                logger.Debug("Document is already tracking by DLPManager");
                return;
            }
            logger.Debug("Adding document before delay - key: " + key);
            // Runs off the calling thread, so CheckDLPRules finishes before the document is
            // actually tracked.
            Task.Run(() =>
            {
                // wait two seconds in case of long saves
                Thread.Sleep(2000);
                logger.Debug("Adding document now - key: " + key);
                trackingList.TryAdd(key, doc);

                // A tick that found the list empty stopped the timer, so it is started again here.
                if (!isTimerRunning)
                {
                    logger.Debug("DLPManager started timer");
                    timer.Start();
                }
            });
        }

        /// <summary>
        /// Returns true only when the upload reports success. Any exception is logged and gives
        /// false, which makes the caller keep the local file.
        /// </summary>
        private async Task<bool> HandleUnsavedChanges(LocalDocument doc)
        {
            var haveContentServerSupported = doc.Info.Status?.ContentServerSupported ?? false;
            var specifyRemoteFolder       = false;
            var version                 = doc.Version;
            var envId                   = doc.EnvId;

            try
            {
                // Uploads the local file as the same version to the repository taken from the
                // stored locations, without choosing a remote folder.
                var result =
                    await apiClient.Document.PutDocument(
                        specifyRemoteFolder,
                        envId,
                        true,
                        version: version,
                        docLocation: doc.Location,
                        repositoryId: doc.Info.Locations?.Repositories?.FirstOrDefault()?.Guid,
                        contentServerSupported: haveContentServerSupported);

                logger.Debug($"DLPManager uploaded unsaved changes to the web. Result: {result.Status}");
                return result.IsSuccessful;
            }
            catch (Exception e)
            {
                logger.Error(e, "DLPManager failed to upload changes before deleting in document: " + doc.Location);
            }

            return false;
        }

        /// <summary>
        /// Raised on a thread-pool thread every 5000 ms while the timer runs.
        /// </summary>
        private void AnalyzeDocumentsState(object source, ElapsedEventArgs e)
        {
            // An empty list stops the timer until StartTrackingDocumentState adds a document
            // again.
            if (trackingList.Count == 0)
            {
                timer.Stop();
                isTimerRunning = false;
                logger.Debug("DLPManager stopped timer, there is no documents to track");
                return;
            }

            // The loop walks a snapshot, so removals made by HandleClosedDocument during this pass
            // do not change what the pass iterates.
            var trackingListCopy = new ConcurrentDictionary<string,LocalDocument>();
            foreach(var t in trackingList) {
            	trackingListCopy.TryAdd(t.Key, t.Value);
            }

            foreach (var trackedDocument in trackingListCopy)
            {
                var doc = trackedDocument.Value;
                // A document is handled only when its file is not open and its key is not yet
                // claimed; TryAdd checks and claims in one step.
                if (documentFunctions.FileIsOpen(doc.Location) == false && handlingList.TryAdd(trackedDocument.Key, doc))
                {
                    HandleClosedDocument(doc);
                }
            }
        }

        private async void HandleClosedDocument(LocalDocument document)
        {
            logger.Debug("DLPManager successfully detected document close " + document.Location);
            // A missing file or an unflagged document only releases the handlingList claim. The
            // entry stays in trackingList, so the next tick examines it again.
            if (File.Exists(document.Location) == false || document.DLPProhibited == false)
            {
                logger.Debug("DLPManager started delete wrong file, timer will be disposed");
                handlingList.TryRemove(documentManager.GetCurrentDocumentList().CreateDocumentKey(document.EnvId, document.DocNum, document.Version), out _);
                return;
            }

            // Stays true when nothing needs uploading, so only an upload that was attempted and
            // failed leads to the keep-the-file branch.
            var timerSuccessfullyDisposed = true;
            if (documentFunctions.NeedsUpload(document))
            {
                logger.Debug("DLPManager found unsaved changes to upload in document: " + document.Location);
                timerSuccessfullyDisposed = await HandleUnsavedChanges(document);
            }

            // On this path RemoveDLPDocument is not called, and the document is dropped from the
            // managed list and from both tracking maps.
            if (timerSuccessfullyDisposed == false)
            {
                logger.Debug("DLPManager failed to upload changes and skiped delete of DLP file: " + document.Location);
                var documentList = documentManager.GetCurrentDocumentList();
                var documentKey = documentList.CreateDocumentKey(document.EnvId, document.DocNum, document.Version);

                // This should effectively remove the local document from the list of managed documents.
                // The local file is kept, since that's where the changes are stored.
                // We only want to do this when the upload to the server was unsuccessful.
                documentList.Documents.TryRemove(documentKey, out _);
                documentManager.Save();

                // Remove this from our list so our listener will not double-pick it up while iterating
                trackingList.TryRemove(documentKey, out _);
                handlingList.TryRemove(documentKey, out _);
                return;
            }
            else if (document.ReadOnly == false)
            {
                // Check-in is attempted only for documents not opened read-only, and is identified
                // by the environment id alone.
                try 
                {
                    await apiClient.Document.CheckInDocument(document.EnvId);
                    logger.Debug("DLPManager checked in document before deleting from echo folder");
                } 
                catch (Exception e)
                {
                    // If checkin failed, we don't want this to re-stop the DLP manager.
                    // swallow and log.
                    logger.Error(e, "DLPManager failed to checkin in document before deleting from echo folder");
                }
            }

            // The delegate's result is ignored. Both map entries are removed afterwards, so later
            // ticks no longer see the document.
            RemoveDLPDocument(document);
            string key = documentManager.GetCurrentDocumentList().CreateDocumentKey(document.EnvId, document.DocNum, document.Version);
            trackingList.TryRemove(key, out _);
            handlingList.TryRemove(key, out _);
        }
    }
}
