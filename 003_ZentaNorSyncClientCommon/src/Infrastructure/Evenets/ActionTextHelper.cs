/*
 * Provides the fixed English texts for the sync client's log and event messages. They cover
 * lifecycle, local change tracking, server operations, reverts, the circuit breaker, connectivity,
 * check-in and check-out, and user actions. Each property is expression-bodied and returns the
 * same literal on every read, and the class holds no state. Properties named ...Format, and a few
 * named ...Message, contain composite-format placeholders such as {0} and are filled with
 * string.Format. The rest are complete sentences that are used as they are.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    /// <summary>
    /// Editing a text changes every log line built from it, and the placeholders in a text must
    /// stay in step with the argument count at each call site that formats it.
    /// </summary>
    public static class ActionTextHelper
    {
        /// <summary>
        /// These two texts have no placeholders and no braces, so they come out unchanged even if
        /// they are passed through string.Format.
        /// </summary>
        public static string ApplicationStartedMessage => "Application started";

        public static string ApplicationClosedMessage => "Application closed";

        /// <summary>
        /// Takes one argument: string.Format(TrackingChangesStartedFormat, "Docs") gives "Tracking
        /// changes started in Docs". Passing fewer arguments than the highest index plus one makes
        /// string.Format throw FormatException, while extra arguments are ignored.
        /// </summary>
        public static string TrackingChangesStartedFormat => "Tracking changes started in {0}";

        public static string TrackingChangesDoneFormat => "Tracking changes done in {0}";

        public static string TrackingChangesCanceledMessage => "Tracking changes canceled";

        public static string FolderCreatedFormat => "Folder {0} was created";

        /// <summary>
        /// The order is {0} old name, then {1} new name; swapping the arguments reverses the
        /// meaning of the logged line.
        /// </summary>
        public static string FileRenamedFormat => "File {0} was renamed to {1}";

        public static string FolderRenamedFormat => "Folder {0} was renamed to {1}";

        public static string FileDeletedFormat => "File {0} was deleted";

        public static string FolderDeletedFormat => "Folder {0} was deleted";

        public static string FileMovedFormat => "File {0} was moved to {1}";

        public static string FolderMovedFormat => "Folder {0} was moved to {1}";

        /// <summary>
        /// The command texts carry no item identifier, so any detail about which command ran has to
        /// be logged next to them.
        /// </summary>
        public static string CommandsSavedMessage => "Received change commands were saved";

        public static string CommandExecutedMessage => "Change command was executed successfully";

        public static string CommandFailedMessage => "Change command failed to execute";

        public static string CommandSkippedMessage => "Change command was skipped";

        /// <summary>
        /// Each server operation has a started, succeeded and failed text with the same
        /// placeholders, so one set of arguments can be reused for all three stages.
        /// </summary>
        public static string FileUploadStartedFormat => "Uploading of file {0} started";

        public static string FileUploadSucceededFormat => "Uploading of file {0} finished successfully";

        public static string FileUploadFailedFormat => "Uploading of file {0} failed";

        public static string CreatingFolderOnServerStartedFormat => "Creating folder {0} on server started";

        public static string CreatingFolderOnServerSucceededFormat => "Creating folder {0} on server finished successfully";

        public static string CreatingFolderOnServerFailedFormat => "Creating folder {0} on server failed";

        public static string UpdatingDocumentOnServerStartedFormat => "Updating document {0} on server started";

        public static string UpdatingDocumentOnServerSucceededFormat => "Updating document {0} on server finished successfully";

        public static string UpdatingDocumentOnServerFailedFormat => "Updating document {0} on server failed";

        /// <summary>
        /// Rename texts take two arguments, {0} for the current name and {1} for the target name,
        /// in each of the three stages.
        /// </summary>
        public static string RenamingDocumentOnServerStartedFormat => "Renaming document {0} to {1} on server started";

        public static string RenamingDocumentOnServerSucceededFormat => "Renaming document {0} to {1} on server finished successfully";

        public static string RenamingDocumentOnServerFailedFormat => "Renaming document {0} to {1} on server failed";

        public static string RenamingFolderOnServerStartedFormat => "Renaming folder {0} to {1} on server started";

        public static string RenamingFolderOnServerSucceededFormat => "Renaming folder {0} to {1} on server finished successfully";

        public static string RenamingFolderOnServerFailedFormat => "Renaming folder {0} to {1} on server failed";

        public static string DeletingDocumentOnServerStartedFormat => "Deleting document {0} on server started";

        public static string DeletingDocumentOnServerSucceededFormat => "Deleting document {0} on server finished successfully";

        public static string DeletingDocumentOnServerFailedFormat => "Deleting document {0} on server failed";

        public static string DeletingFolderOnServerStartedFormat => "Deleting folder {0} on server started";

        public static string DeletingFolderOnServerSucceededFormat => "Deleting folder {0} on server finished successfully";

        public static string DeletingFolderOnServerFailedFormat => "Deleting folder {0} on server failed";

        /// <summary>
        /// The content, file and folder revert texts take one argument; the name revert texts below
        /// take two, the item and the name it returns to.
        /// </summary>
        public static string RevertingFileContentFormat => "Reverting file content of {0}";

        public static string RevertingFileFormat => "Reverting file {0}";

        public static string RevertingFolderFormat => "Reverting folder {0}";

        public static string RevertingFileNameFormat => "Reverting file name of {0} to {1}";

        public static string RevertingFolderNameFormat => "Reverting folder name of {0} to {1}";

        public static string DirectoryChangeWatcherEnabledMessage => "Directory change watcher is enabled";

        public static string DirectoryChangeWatcherDisabledMessage => "Directory change watcher is disabled";

        /// <summary>
        /// Takes the container id as {0} and its path as {1}, e.g. ("7", "Projects") gives
        /// "Container with id: 7 and path: Projects has been added to synchronization".
        /// </summary>
        public static string ContainerAddedToSynchronizationFormat => "Container with id: {0} and path: {1} has been added to synchronization";

        public static string ContainerRemovedFromSynchronizationFormat => "Container with id: {0} and path: {1} has been removed from synchronization";

        public static string GettingChangeListForSpecificContainerFormat => "Getting change list for container id: {0}";

        /// <summary>
        /// Doubled braces are escapes, so each {{{n}}} prints a literal brace pair around argument
        /// n. For example, ("A", 3, 5) gives "Container A state call executed: {3} additionally
        /// detected to be downloaded, {5} additionally added to container sync list". All three
        /// arguments are required.
        /// </summary>
        public static string ContainerStateSummaryFormat => "Container {0} state call executed: {{{1}}} additionally detected to be downloaded, {{{2}}} additionally added to container sync list";

        /// <summary>
        /// The trailing space after {0} is part of the literal and appears at the end of the
        /// formatted text.
        /// </summary>
        public static string DocumentUpdateRequestFormat => "Updating document request {0} ";

        /// <summary>
        /// Also ends with a space after {0}; the argument is appended after the sentence rather
        /// than embedded in it.
        /// </summary>
        public static string ZeroByteFileMessageFormat => "The document is empty and will not be synced {0} ";

        public static string DocumentNonShortcutSyncItemIsNotFoundMessage => "Document non shortcut sync item is not found";

        public static string DocumentSyncItemWasNotFoundInDb => "Document sync item was not found in the database";

        public static string ActivityQuarantinedSuccessfully => "Activity was successfully quarantined";

        public static string ActivityQuarantineFailed => "Failed to quarantine activity";

        public static string ActivityApprovedSuccessfully => "Activity was successfully approved";

        /// <summary>
        /// Ends with a colon and has no placeholder, so whatever text is placed after it reads as
        /// the list it introduces.
        /// </summary>
        public static string ActivitiesThatTriggerCircuitBreaker => "Activities that trigger circuit breaker:";

        public static string SyncingResumed => "All circuit breaker activities have been resolved, syncing resumed";

        public static string CircuitBreakerNewActivityDetected => "New circuit breaker activity detected";

        /// <summary>
        /// The single argument is shown inside parentheses, e.g. ("X") gives "Circuit breaker
        /// activity change (X) detected".
        /// </summary>
        public static string CircuitBreakerActivityChangeDetectedFormat => "Circuit breaker activity change ({0}) detected";

        /// <summary>
        /// {0} completes the sentence after "has been", so the argument must read as a past
        /// participle or a state word.
        /// </summary>
        public static string CircuitBreakerEnabledStateChangeMessageFormat => "Circuit breaker has been {0}";

        public static string CircuitBreakerNumberOfActivitiesChangeMessageFormat => "Circuit breaker number of activities has been changed to {0}";

        public static string CircuitBreakerNumberOfMinutesChangeMessageFormat => "Circuit breaker number of minutes has been changed to {0}";

        /// <summary>
        /// Like the circuit breaker list header, it ends with a colon and expects the balloon text
        /// to follow it.
        /// </summary>
        public static string BalloonMessageShown => "Balloon message shown:";

        public static string DocumentCheckedOutMessage => "The document has been checked out";

        public static string DocumentCheckedInMessage => "The document has been checked in";

        public static string DocumentCheckOutFailedMessage => "Failed to check out the document";

        public static string DocumentCheckInFailedMessage => "Failed to check in the document";

        /// <summary>
        /// Although named ...Message, it contains {0}; if it is logged without string.Format, the
        /// literal "{0}" appears in the output.
        /// </summary>
        public static string FullPullSynchronizationStartingMessage => "Full pull synchronization is starting with user - {0}";

        public static string SynchronizationPausingMessage => "Synchronization is pausing";

        public static string SynchronizationResumingMessage => "Synchronization is resuming";

        public static string SynchronizationResumedMessage => "Synchronization successfully resumed";

        public static string SynchronizationPausedMessage => "Synchronization successfully paused";

        public static string NoInternetConnectionMessage => "Internet connection lost";

        public static string InternetConnectionRestoredMessage => "Internet connection restored";

        public static string DocumentNewVersionCreatedMessage => "Document new version has been created";

        public static string DocumentSynchronizedMessage => "Document has been synchronized";

        public static string DocumentSynchronizationFailedMessage => "Failed to synchronize the document";

        public static string RequestFailedMessage => "Request failed";

        public static string CurrentApplicationVersionMessageFormat => "Current application version: {0}";

        public static string PushActionSkippedMessage => "Push action has been skipped";

        /// <summary>
        /// Also named ...Message but takes one argument, the item, inside the sentence.
        /// </summary>
        public static string ItemDeletedUsingContextMenuMessage => "Item {0} has been deleted using context menu";

        public static string StableFileSystemSnapshotCreationFailureMessage => "Failed to create stable file system snapshot";

        public static string FailedToGetSynchronizedContainersTreesMessage => "Failed to get containers tree";

        public static string FailedToGetContainerTreeMessageFormat => "Failed to get container tree for {0}";

        public static string FailedToGetContainerChangeListMessageFormat => "Failed to get change list for container {0}";

        public static string FailedToDownloadDocumentContentMessageFormat => "Failed to download document content for {0}";

        public static string FileCopiedMessageFormat => "File {0} was copied to {1}";

        /// <summary>
        /// Has no placeholder, unlike the pull counterpart below, so the strategy itself must be
        /// logged separately, for example with the Cause... text.
        /// </summary>
        public static string PushActionResolvedStrategyMessage => "Push action has been resolved strategy";

        public static string CauseForPushActionResolvedStrategyMessage =>
            "Cause for push action resolved strategy {0}";

        public static string PullActionResolvedStrategyMessage =>
            "Pull action has been resolved strategy {0}";

        public static string PullActionSyncStepStartedMessage => "Pull action sync step {0} started";

        public static string CauseForPullActionResolvedStrategyMessage
            => "Cause for pull action resolved strategy {0}";

        /// <summary>
        /// {1} is rendered by string.Format with the current culture unless a provider is given, so
        /// a duration of 2.5 may appear as "2,5" on some systems.
        /// </summary>
        public static string PullActionSyncStepFinishedMessage =>
            "Pull action sync step {0} finished, with duration {1} seconds";


        public static string ExceptionMessage => "Exception occurred";

        public static string LocalChangesTrackerStartedMessage => "Local changes tracker started";

        /// <summary>
        /// Takes the action as {0} and the item path as {1}; the same order is used by
        /// FileSystemListenerActionMessage.
        /// </summary>
        public static string FileSystemListenerResolveActionMessage =>
            "File system listener resolve action: {0}, item path: {1}";

        /// <summary>
        /// {0} is the number of tracked changes and {1} the duration in seconds, e.g. (12, 3) gives
        /// "...finished with 12 tracked changes, with duration 3 seconds".
        /// </summary>
        public static string LocalChangesTrackerFinishedMessage =>
            "Local changes tracker finished with {0} tracked changes, with duration {1} seconds";

        public static string LocalChangesTrackerFoundChangesRenameItemsMessage =>
            "Local changes tracker found changes rename items. Item Name On File System: {0}, item Name In Storage: {1}";

        public static string FileSystemListenerActionMessage =>
            "File system listener caught action: {0}, item path: {1}";

        public static string FileSystemListenerRenameActionMessage =>
            "File system listener renaming item, old name: {0}, new name: {1}";

        public static string LocalChangesTrackerFoundChangesMoveItemsMessage =>
            "Local changes tracker found changes move items. Item Path On File System: {0}, item Path Name In Storage: {1}";

        /// <summary>
        /// {0} is the count of items, and the text ends with "Items Path:" so the paths can follow
        /// it.
        /// </summary>
        public static string LocalChangesTrackerFoundDeletedItemsMessage =>
            "Local changes tracker found changes delete {0} items. Items Path:";

        public static string LocalChangesTrackerFoundNewItemsMessage
            => "Local changes tracker found new {0} items. Items Path:";

        public static string FailedResponseMessage => "Failed response occurred";

        #region user actions

        /// <summary>
        /// Every text in this region starts with the same "User action: " prefix, which lets
        /// user-triggered lines be picked out of the log by that prefix.
        /// </summary>
        public static string UserActionLoginMessage => "User action: login";

        public static string UserActionShowAboutDialogMessage => "User action: about dialog";

        public static string UserActionLogoutMessage => "User action: log out";

        public static string UserActionShowSelectItemsToSynchronizeMessage => "User action: show select items to synchronize";

        public static string UserActionShowRansomwareDialogMessage => "User action: show ransomware dialog";

        public static string UserActionExitMessage => "User action: exit";

        public static string UserActionShowTourDialogMessage => "User action: show tour dialog";

        public static string UserActionShowReportProblemDialogMessage => "User action: show report problem dialog";

        public static string UserActionShowSettingsDialogMessage => "User action: show settings dialog";

        public static string UserActionOpenNdSyncRootFolderMessage => "User action: open ndSync root folder";

        public static string UserActionOpenZentaNorMessage => "User action: open ZentaNor link";

        public static string UserActionInstallNewVersionMessage => "User action: install new version";

        public static string UserActionOpenQuarantineFolderMessage => "User action: open quarantine folder";

        public static string UserActionPauseSynchronizationMessage => "User action: pause synchronization";

        public static string UserActionResumeSynchronizationMessage => "User action: resume synchronization";

        public static string UserActionDoNotSyncAllItemsLongPathMessage => "User action: do not sync all items (long path items)";

        public static string UserActionDoNotSyncItemLongPathMessage => "User action: do not sync item (long path items)";

        public static string UserActionSynchronizeRenamedItemsLongPathMessage => "User action: synchronize renamed items long path";

        public static string UserActionInitMainWindowMessage => "User action: init main window";

        public static string UserActionInitLongPathWindowMessage => "User action: init long path window";

        public static string UserActionInitHostWindowsMessage => "User action: init host window";

        public static string UserActionInitLowDiskSpaceWindowsMessage => "User action: init low disk space window";

        public static string UserActionLowDiskSpaceApplySelectionMessage => "User action: low disk space apply selection";

        public static string UserActionHostChangedMessage => "User action: host changed";

        public static string UserActionInitCircuitBreakerActivityWindowsMessage => "User action: init circuit breaker activity windows";

        public static string UserActionCircuitBreakerActivityNavigateToItemMessage => "User action: circuit breaker activity navigate to item";

        public static string UserActionCircuitBreakerActivityNavigateToContainerMessage => "User action: circuit breaker activity navigate to container";

        /// <summary>
        /// This is the only user action text with a placeholder; {0} carries the shown message.
        /// </summary>
        public static string UserActionBoxWindowsMessage => "User action: box windows, message: {0}";

        public static string UserActionTrayIconMouseClickMessage => "User action: tray icon mouse click";

        public static string UserActionTrayIconMouseDoubleClickMessage => "User action: tray icon mouse double click";

        public static string UserActionCircuitBreakerWriteToCsvMessage => "User action: circuit breaker write to csv";

        public static string UserActionCircuitBreakerApproveSelectedChangesMessage => "User action: circuit breaker approve selected changes";

        public static string UserActionSaveSettingsMessage => "User action: save settings";

        public static string UserActionSaveProxySettingsMessage => "User action: save proxy settings";

        public static string UserActionChangeRegionMessage => "User action: change region";

        public static string UserActionCheckUpdateMessage => "User action: check update";

        public static string UserActionWriteToCsvSettingsMessage => "User action: write to csv settings";


        #endregion

        /// <summary>
        /// Takes one argument, the container, and gives no cause; unlike
        /// MovingItemOnServerNotSucceededFormat it has no slot for a reason.
        /// </summary>
        public static string DeleteСontainerRestrictedFailedFormat => "Deleting container {0} failed";

        public static string LocalChangesTrackerFoundMoveItemsMessage =>
            "Local changes tracker found changes move {0} items. Items Path:";

        public static string DeleteDocumentRestrictedFailedFormat => "Deleting document {0} failed";

        public static string UndoMoveActionFormat => "Undo move action: from  {0}, to  {1}";

        /// <summary>
        /// Takes three arguments in the order item, source and destination.
        /// </summary>
        public static string MovingItemOnServerStartedFormat => "Moving item {0} from {1} to {2} on server started";

        public static string MovingItemOnServerSucceededFormat => "Moving item {0} from {1} to {2} on server succeeded";

        /// <summary>
        /// Adds a fourth argument {3} for the cause, so the failure call needs four values where
        /// the start and success calls need three.
        /// </summary>
        public static string MovingItemOnServerNotSucceededFormat => "Moving item {0} from {1} to {2} on server failed. Cause {3}";

        public static string UserActionInitLongNameRenameWindowMessage => "User action: init long name rename window";

        /// <summary>
        /// The upload success texts take one argument each, the document or folder, and have no
        /// matching started or failed text here.
        /// </summary>
        public static string UploadingDocumentOnServerSucceededFormat => "Upload document {0} on server finished successfully";

        public static string UploadingFolderOnServerSucceededFormat => "Upload folder {0} on server finished successfully";
    }
}
