/*
 * Shows the save dialog for selected Outlook messages and their attachments, starts a background
 * save each time the dialog confirms a choice, and releases the Outlook documents afterwards.
 * SaveSelectedAttach keeps a shared dictionary of the operation ids each document still belongs
 * to. A filtered subscription to first-stage completion messages passes documents on through a
 * blocking collection. StartDisposeTask drains that collection on a worker thread, disposing
 * documents that are no longer tracked, then disposes whatever is left in the save model. The
 * subscription is disposed only after every registered save task and the dispose task have
 * finished.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;

namespace ZentaNor.Client.OutlookAddIn
{
  public partial class OutlookAddIn : OfficeAddInBase
  {
    /// <summary>
    /// All trailing callbacks are optional; each is checked for null before use.
    /// </summary>
    private void SaveSelectedAttach(
      SaveOutlookMessagesDialogModel saveModel,
      RetainProfileAttributeMode retainProfileAttributeMode,
      bool shouldIgnoreRestriction,
      LocationModel initialLocation,
      bool shouldApplyPrivateAccessSecurityTemplate,
      Action<string> updateSavedFileNameForSingleDocumentAction = null,
      Action<IOutlookDocumentForSaving> preDisposeDocumentsAction = null,
      Action onSaveCanceled = null,
      Action<List<string>, List<string>> alignEmailSelectedItems = null)
    {
      // When shouldIgnoreRestriction is true, the suggested-locations data uses the add-in's own
      // RetainProfileAttributesMode value instead of the retainProfileAttributeMode argument; the
      // other Initialize arguments are the same in both branches.
      Action<string, SaveOutlookMessagesDialogViewModel> initializeAction = shouldIgnoreRestriction ? new Action<string, SaveOutlookMessagesDialogViewModel>((emailAddressForSuggestiveLocations, viewModel) => viewModel.Initialize(new SuggestedLocationsLoadingData(emailAddressForSuggestiveLocations, this.RetainProfileAttributesMode.Value), initialLocation, shouldApplyPrivateAccessSecurityTemplate, false)) : new Action<string, SaveOutlookMessagesDialogViewModel>((emailAddressForSuggestiveLocations, viewModel) => viewModel.Initialize(new SuggestedLocationsLoadingData(emailAddressForSuggestiveLocations, retainProfileAttributeMode), initialLocation, shouldApplyPrivateAccessSecurityTemplate, false));
      string emailAddressForSuggestiveLocations1 = string.Empty;
      // First throws if OutlookItemsWithAttachments is empty; when the first key is not an
      // IOutlookDocumentForSaving, suggestions are loaded with an empty address.
      if (saveModel.OutlookItemsWithAttachments.First<KeyValuePair<IDocument, IList<IDocument>>>().Key is IOutlookDocumentForSaving firstDocument)
        emailAddressForSuggestiveLocations1 = this.emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(firstDocument.OutlookMessageRecipientsInfo);
      List<Task> tasks = new List<Task>();
      ConcurrentBag<string> operationIds = new ConcurrentBag<string>();
      // Seeded with a null entry so the dispose loop consumes at least one item and checks
      // documentStatuses even when no save was started; the null itself is never disposed.
      BlockingCollection<IOutlookDocumentForSaving> documentsToDispose = new BlockingCollection<IOutlookDocumentForSaving>()
      {
        (IOutlookDocumentForSaving) null
      };
      // Maps each selected document to the operation ids it was saved under; a document with an
      // entry here is skipped by the dispose loop.
      ConcurrentDictionary<IOutlookDocumentForSaving, List<string>> documentStatuses = new ConcurrentDictionary<IOutlookDocumentForSaving, List<string>>();
      // Only messages whose OperationId was registered by this call reach
      // ProcessFirstStageCompletedMessage, which works on the shared status map and dispose queue.
      IDisposable firstStageCompletedSubscription = this.globalEvents.Of<FirstStageCompletedMessage>().Where<FirstStageCompletedMessage>((Func<FirstStageCompletedMessage, bool>) (message => operationIds.Contains(message.OperationId))).SubscribeSafe<FirstStageCompletedMessage>((Action<FirstStageCompletedMessage>) (message => this.ProcessFirstStageCompletedMessage(message, documentStatuses, documentsToDispose)), this.ExceptionLogger);
      SaveOutlookMessagesDialogViewModel service1 = this.container.Resolve<SaveOutlookMessagesDialogViewModel>();
      List<IOutlookDocumentForSaving> documents = saveModel.OutlookItemsWithAttachments.Select<KeyValuePair<IDocument, IList<IDocument>>, IDocument>((Func<KeyValuePair<IDocument, IList<IDocument>>, IDocument>) (i => i.Key)).OfType<IOutlookDocumentForSaving>().ToList<IOutlookDocumentForSaving>();
      try
      {
        initializeAction(emailAddressForSuggestiveLocations1, service1);
        service1.LocationsManagementViewModel.SelectedLocationsViewModel.IsForNewDocument = true;
        service1.Model = saveModel;
        // The callback runs when the dialog confirms a save; each run registers one operation and
        // adds its task to tasks.
        service1.Initialize((Action<SaveOutlookMessagesDialogModel>) (outlookMessagesDialogModel =>
        {
          this.globalEvents.Push<SavingProcessInitializedMessage>(new SavingProcessInitializedMessage(outlookMessagesDialogModel.SelectedDocuments.OfType<IOutlookDocumentForSaving>().ToList<IOutlookDocumentForSaving>(), outlookMessagesDialogModel.SelectedLocations));
          // The filename callback fires only when there is a single item and the user left it
          // selected.
          if (outlookMessagesDialogModel.OutlookItemsWithAttachments.Count == 1 && updateSavedFileNameForSingleDocumentAction != null)
          {
            IDocument documentToSave = outlookMessagesDialogModel.OutlookItemsWithAttachments.First<KeyValuePair<IDocument, IList<IDocument>>>().Key;
            if (outlookMessagesDialogModel.SelectedDocuments.Contains(documentToSave))
              updateSavedFileNameForSingleDocumentAction(MailSubjectHelper.GetEmailNameWithoutExtension(documentToSave.FileName));
          }
          Task task = this.RegisterSaveProcess((Action<string>) (operationId =>
          {
            // Recorded before the background save begins, so the subscription's filter already
            // matches any first-stage message for this id.
            operationIds.Add(operationId);
            List<IOutlookDocumentForSaving> selectedDocuments = outlookMessagesDialogModel.SelectedDocuments.OfType<IOutlookDocumentForSaving>().ToList<IOutlookDocumentForSaving>();
            // AddOrUpdate appends to an existing list, so a document saved by two operations, op1
            // then op2, ends up with [op1, op2].
            foreach (IOutlookDocumentForSaving key in selectedDocuments)
              documentStatuses.AddOrUpdate(key, new List<string>()
              {
                operationId
              }, (Func<IOutlookDocumentForSaving, List<string>, List<string>>) ((outlookDocument, list) =>
              {
                list.Add(operationId);
                return list;
              }));
            this.OutlookBackgroundSave(outlookMessagesDialogModel.SelectedLocations, selectedDocuments, retainProfileAttributeMode, operationId, false);
          }), null);
          tasks.Add(task);
        }));
        // Called with false while the dialog is open; the finally block repeats the call with true
        // once it closes.
        this.SaveOutlookMessagesActiveProcessesData(documents, false, (string) null, false);
        this.DialogFactory.ShowDialog<SaveOutlookMessagesWindow>((object) service1);
      }
      finally
      {
        this.SaveOutlookMessagesActiveProcessesData(documents, true, (string) null, false);
        // On cancel only onSaveCanceled runs; otherwise alignEmailSelectedItems receives the
        // selected documents' identifiers and the selected locations' FilingContainerIds.
        if (service1.SaveResult == SaveDialogResult.Cancel)
        {
          Action action = onSaveCanceled;
          if (action != null)
            action();
        }
        else
        {
          Action<List<string>, List<string>> alignItems = alignEmailSelectedItems;
          if (alignItems != null)
            alignItems(service1.Model.SelectedDocuments.OfType<IOutlookDocumentForSaving>().Select<IOutlookDocumentForSaving, string>((Func<IOutlookDocumentForSaving, string>) (x => x.DocumentIdentifier)).ToList<string>(), service1.Model.SelectedLocations.Select<LocationModel, string>((Func<LocationModel, string>) (x => ((SaveModelBase) x).FilingContainerId)).ToList<string>());
        }
        service1.Dispose();
        this.marshalWrapper.ForcePerformGarbageCollection();
        // Started after the dialog closes, whatever the result; if nothing was registered,
        // documentStatuses is empty and the loop ends on the seeded null.
        tasks.Add(this.StartDisposeTask(documentsToDispose, documentStatuses, saveModel, preDisposeDocumentsAction));
        // The subscription has to outlive the dialog because first-stage messages can arrive after
        // it closes; it is disposed on asyncScheduler once every task completes.
        Task.WhenAll((IEnumerable<Task>) tasks).ToObservable().ObserveOn<Unit>(this.asyncScheduler).SubscribeSafe<Unit>((Action<Unit>) (_ => firstStageCompletedSubscription.Dispose()), this.ExceptionLogger);
      }
    }

    private Task StartDisposeTask(
      BlockingCollection<IOutlookDocumentForSaving> documentsToDispose,
      ConcurrentDictionary<IOutlookDocumentForSaving, List<string>> documentStatuses,
      SaveOutlookMessagesDialogModel saveModel,
      Action<IOutlookDocumentForSaving> preDisposeAction)
    {
      return Task.Run((Action) (() =>
      {
        // GetConsumingEnumerable blocks until an item arrives and ends only after CompleteAdding
        // has been called and the queue is drained.
        foreach (IOutlookDocumentForSaving document in documentsToDispose.GetConsumingEnumerable())
        {
          // A queued document still listed in documentStatuses is skipped and stays in the save
          // model for the final bulk disposal.
          if (document != null && !documentStatuses.ContainsKey(document))
          {
            preDisposeAction?.Invoke(document);
            ((IDisposable) document).Dispose();
            // A disposed top-level item is removed as a key, otherwise from the first attachment
            // list that holds it, so the final pass does not touch it again.
            if (saveModel.OutlookItemsWithAttachments.ContainsKey((IDocument) document))
            {
              saveModel.OutlookItemsWithAttachments.Remove((IDocument) document);
            }
            else
            {
              foreach (KeyValuePair<IDocument, IList<IDocument>> item in saveModel.OutlookItemsWithAttachments)
              {
                if (item.Value.Remove((IDocument) document))
                  break;
              }
            }
          }
          // Checked after every consumed item, including the seeded null; for example, after a
          // cancel the map is empty, so the first item already closes the queue.
          if (documentStatuses.IsEmpty)
            documentsToDispose.CompleteAdding();
        }
        // Remaining keys and attachments get preDisposeAction before bulk disposal; items that are
        // not IOutlookDocumentForSaving are passed as null.
        foreach (KeyValuePair<IDocument, IList<IDocument>> item in saveModel.OutlookItemsWithAttachments)
        {
          preDisposeAction?.Invoke(item.Key as IOutlookDocumentForSaving);
          foreach (IDocument attachment in item.Value)
            preDisposeAction?.Invoke(attachment as IOutlookDocumentForSaving);
        }
        this.DisposeOutlookDocumentsWithAttachments(saveModel.OutlookItemsWithAttachments);
      }));
    }
  }
}
