/*
 * Connects Outlook mail items and attachment containers to the document-management save and attach
 * flows. Most small helpers pass their work on to shared routines, or compare ownership and
 * identity by plain equality. BackgroundSave and CheckOutlookItemForSaving both start by checking
 * OfflineModeManager authentication. They then either save silently to known locations or fall
 * back to a dialog. Each ends in a finally block that still runs on exceptions and early returns.
 * saveProcesses holds running save tasks keyed by operation id, and is shared with the rest of the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.OutlookAddIn.Decorators;
using ZentaNor.Client.OutlookAddIn.Extensions;
using ZentaNor.Client.OutlookAddIn.InspectorWrappers;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.Client.OutlookAddIn.Models;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using UserProperty = Microsoft.Office.Interop.Outlook.UserProperty;

namespace ZentaNor.Client.OutlookAddIn
{
  public partial class OutlookAddIn : OfficeAddInBase
  {
    private void InsertAttachments(InsertAttachmentModel model, IAttachmentsContainer attachmentsContainer)
    {
      HandleAttachmentModel(model, attachmentsContainer);
    }

    private static bool IsOwnedByContainer(DownloadDocumentToAttachRequest request, IAttachmentsContainer attachmentsContainer)
    {
      return request.Owners.Contains(attachmentsContainer);
    }

    private static void RemoveContainerOwner(DownloadDocumentToAttachRequest request, IAttachmentsContainer attachmentsContainer)
    {
      request.Owners.Remove(attachmentsContainer);
    }

    private void BackgroundSave(
      string emailId, OutlookDocumentsListDecorator outlookDocumentsList, string operationId,
      bool? shouldBeSavedToNd, MailItem outlookMessage, UserProperty emailIdProperty, UserProperty shouldBeSavedToNdProperty)
    {
      // Starts true, so the DoesntExist path, the default path and any exception leave it true.
      // Only the unauthenticated and RelatedToOtherUser paths set it false. ReleaseEmail receives
      // the final value.
      var failedBackgroundSaveOperation = true;

      try
      {
        // A null flag counts the same as false: the method returns with the failure flag still
        // true, and the finally block still runs.
        if (shouldBeSavedToNd == null || !shouldBeSavedToNd.Value)
        {
          //document should not be saved in ND
          failedBackgroundSaveOperation = true;
          return;
        }

        if (!OfflineModeManager.IsAuthenticated)
        {
          //document save in ND should be performed when login happens
          failedBackgroundSaveOperation = false;
          return;
        }

        var obtainEmailLocationsResult = ndFileExplorerAdapter.GetEmailLocationsMetadata(emailId);

        switch (obtainEmailLocationsResult.ObtainState)
        {
          // The email's save metadata belongs to another user, so nothing is saved here and the
          // operation is not marked as failed.
          case ObtainEmailLocationsState.RelatedToOtherUser:
            {
              TracingHelper.WriteIfEnabled($"Metadata to save email is related to other user. EmailId: {emailId}");
              failedBackgroundSaveOperation = false;
              break;
            }

          case ObtainEmailLocationsState.DoesntExist:
            {
              LogMetadataSaveDoesntExist(emailId);
              break;
            }

          default:
            {
              // Any state other than the two above goes here, including a successful lookup. The
              // email is saved to the locations that were returned.
              OutlookBackgroundSave(obtainEmailLocationsResult.Locations, outlookDocumentsList, RetainProfileAttributesMode.Value, operationId, true);
              break;
            }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed, so the failure flag keeps whatever value it had
        // before the throw.
        ExceptionLogger.Handle(ex);
      }
      finally
      {
        // These three clean-up calls run on every path, including both early returns above. They
        // record process data, remove the outgoing marker and release the mail item.
        SaveOutlookMessagesActiveProcessesData(outlookDocumentsList, true);
        RemoveTreatAsOutgoingProperty(outlookMessage);
        ReleaseEmail(outlookMessage, emailIdProperty, shouldBeSavedToNdProperty, failedBackgroundSaveOperation);
      }
    }

    private EditAttachmentsResult EditAttachments(
      IEnumerable<AttachmentViewModel> attachmentsViewModels,
      IAttachmentsContainer attachmentsContainer)
    {
      return RenameAndConvertAttachments(attachmentsViewModels, attachmentsContainer);
    }

    private Task<bool> CreateAttachmentArchive(object parameter, IAttachmentsContainer attachmentsContainer)
    {
      // The parameter must be exactly a Tuple of an attachment list and a string. Any other type
      // throws InvalidCastException here, before a task is started.
      var parameters = (Tuple<List<AttachmentModel>, string>)parameter;
      return taskFactoryHelper.StartNew(() => CreateAttachmentArchive(parameters.Item1, parameters.Item2, attachmentsContainer));
    }

    private static bool IsErrorOfDocument(DocumentError error, IDocument mail)
    {
      // Uses ordinal string equality, so two null identifiers count as a match.
      return string.Equals(mail.DocumentIdentifier, error.OutlookMessageId);
    }

    private static bool IsProcessOfMessage(OutlookMessageActiveProcessesData processData, string entryId)
    {
      return string.Equals(processData.MessageId, entryId);
    }

    private static void RunSaveProcess(Action<string> saveProcessAction, string operationId)
    {
      saveProcessAction(operationId);
    }

    private void RemoveSaveProcess(string operationId)
    {
      Task removedProcess;
      // TryRemove returns false and changes nothing when the id is absent, so removing the same id
      // twice does no harm.
      saveProcesses.TryRemove(operationId, out removedProcess);
    }

    private static void RunPostSaveAction(Action postSaveAction)
    {
      // A null action is skipped without error.
      postSaveAction?.Invoke();
    }

    private void AddMailItemWithAttachments(object mailItem, IDictionary<IDocument, IList<IDocument>> mailsWithAttachments)
    {
      // The key wraps the whole mail item, and the value is the list of its individual documents.
      mailsWithAttachments.Add(
        new OutlookDocument(mailItem, marshalWrapper, outlookDataHelper, emailHelper, ExceptionLogger, emailAddressValidationHelper),
        OutlookDocument.GetAsIndividualDocuments(mailItem, marshalWrapper, outlookDataHelper, emailHelper, ExceptionLogger, emailAddressValidationHelper, true).ToList<IDocument>());
    }

    private void OnDocumentProcessed(IOutlookDocumentForSaving document)
    {
      SaveOutlookMessageActiveProcessesData(document, true, false);
    }

    private void CheckOutlookItemForSaving(
      string operationId,
      OutlookDocumentsListDecorator mailItems,
      LocationModel location,
      bool? usePrivateSecurityTemplate,
      RetainProfileAttributesMode retainAttributesMode,
      IDictionary<IDocument, IList<IDocument>> mailsWithAttachments,
      Action<string> updateSavedFileNameForSingleDocumentAction,
      Action onSaveCanceled,
      bool alignEmailSelectedItems)
    {
      try
      {
        if (OfflineModeManager.IsAuthenticated)
        {
          // The callback runs once TrySaveOutlookDocumentsSilently chooses a location. It saves in
          // the background to that one location, records the process data, and then disposes the
          // wrapped documents.
          var silentSaveResult = TrySaveOutlookDocumentsSilently(mailItems.OfType<IDocument>().ToList(), location, retainAttributesMode, locationForSaving =>
          {
            OutlookBackgroundSave(new List<LocationModel> { locationForSaving }, mailItems, retainAttributesMode, operationId, true);
            SaveOutlookMessagesActiveProcessesData(mailItems, true);
            DisposeOutlookDocumentsWithAttachments(mailsWithAttachments);
          }, usePrivateSecurityTemplate);

          // The dialog fallback runs only when the silent save failed and integration is still
          // enabled. A failure while integration is disabled does nothing further.
          if (silentSaveResult == SilentSaveResult.Failed &&
              !OfflineModeManager.IsIntegrationDisabled())
          {
            //Saving with default behavior with showing Save Dialog to user
            var model = new SaveOutlookMessagesDialogModel(mailsWithAttachments);

            Save(model, location, usePrivateSecurityTemplate, retainAttributesMode, updateSavedFileNameForSingleDocumentAction, OnDocumentProcessed, onSaveCanceled, alignEmailSelectedItems);
          }
          else if (silentSaveResult == SilentSaveResult.InvalidLocation)
          {
            // If the list is empty, FirstOrDefault yields null and null recipients info is passed
            // on instead of throwing.
            var email = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(mailItems.FirstOrDefault()?.OutlookMessageRecipientsInfo);

            MessageProvider.ShowError(Properties.Resources.SuggestedLocationNotFound);

            globalEvents.Push(new ResetSuggestiveLocationsMessage(email));
          }
        }
        else
        {
          // When not authenticated, suggested locations are reset for the first email address and
          // a logout message is pushed.
          var email = emailHelper.GetFirstSuggestedEmailAddressFromOutlookDocument(mailItems.FirstOrDefault()?.OutlookMessageRecipientsInfo);

          globalEvents.Push(new ResetSuggestiveLocationsMessage(email));
          globalEvents.Push(new LogoutMessage(null));
        }
      }
      catch (Exception e)
      {
        // Any exception is logged and not rethrown to the caller.
        ExceptionLogger.Handle(e);
      }
      finally
      {
        // The finished message is pushed on every path, including after a caught exception, so
        // listeners always see the quick-file operation end.
        globalEvents.Push(new QuickFileProcessFinishedMessage());
      }
    }
  }
}
