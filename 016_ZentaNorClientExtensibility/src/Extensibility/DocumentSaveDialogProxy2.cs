/*
 * Opens a document save dialog without waiting for it and turns its outcome into a save result for
 * extensibility callers. ShowSaveDialog makes a new SaveResult and passes two callbacks to the
 * base ShowDialogAsync. The first callback maps the after-save command the dialog produces into a
 * PopulateSaveDialogResultCommand. The second fills the result with an error. Both targets are the
 * shared ShowSaveDialogResult and the ShowSaveDialogResultEvent handler. CheckShowSaveDialogResult
 * lets a caller poll that same object instead of subscribing to the event.
 */
using System;
using System.Collections.Generic;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using DocumentInfo = ZentaNor.Client.COM.Models.DocumentInfo;

namespace ZentaNor.Client.Extensibility
{
  public class DocumentSaveDialogProxy2 : DocumentSaveDialogProxyBase, IDocumentSaveDialogProxy2
  {
    /// <summary>
    /// Set again by each ShowSaveDialog call. PreparePopulateResultCommand reads it when it builds
    /// the command, not when the dialog opens.
    /// </summary>
    protected ISaveResult ShowSaveDialogResult { get; set; }
    private readonly IExtensibilityDataAdapter extensibilityDataAdapter;

    public event SaveResultEventHandler ShowSaveDialogResultEvent;

    public DocumentSaveDialogProxy2(
      IInjectionContainer container,
      IExceptionLogger exceptionLogger,
      IEchoingServiceAdapter echoingServiceAdapter,
      IExtensibilityDialogFactory dialogFactory,
      AsyncEventHelper asyncEventHelper,
      ITaskFactoryHelper taskFactoryHelper,
      IZentaNorAdapter documentsAdapter,
      CommandExecutorHelper commandExecutorHelper,
      IOfflineModeManager offlineModeManager,
      IExtensibilityDataAdapter extensibilityDataAdapter,
      IFileNameValidator fileNameValidator,
      IPlatformConnectionStateProvider platformConnectionStateProvider)
      : base(container, exceptionLogger, echoingServiceAdapter, dialogFactory, asyncEventHelper, taskFactoryHelper, documentsAdapter, commandExecutorHelper, offlineModeManager, fileNameValidator, platformConnectionStateProvider)
    {
      this.extensibilityDataAdapter = extensibilityDataAdapter;
    }

    /// <summary>
    /// Chooses the result by the type of the after-save command. A SavingEventCommand means the
    /// save happened and gives Success. A SaveAsDocumentCommand gives Cancelled. Any other command
    /// gives null. The event handler and result object are read from this instance's members.
    /// </summary>
    protected BaseAfterSaveCommand PreparePopulateResultCommand(BaseAfterSaveCommand saveCommand, string originalFileName, IntPtr? parentWindowHandle, bool raiseEvent = true, SaveModel saveModel = null)
    {
      if (saveCommand is SavingEventCommand evtCommand)
      {
        var documentWithApprovalState = SaveOperationHelper.GetDocumentProfile(DocumentsAdapter, evtCommand.DocumentEchoInfo?.Id);
        // Records the save-as outcome for the saved local file before the result is built. When
        // saveModel is null, the three flags and the official flag become false, and the official
        // version and overwrite answer are passed as null.
        extensibilityDataAdapter.AddExtensibilitySaveAsResultForDocument(evtCommand.DocumentEchoInfo?.LocalFileName, saveModel?.IsNew ?? false, saveModel?.IsNewVersion ?? false, saveModel?.IsNewCopy ?? false, saveModel?.OriginalDocumentOfficialVersion, saveModel?.OverwriteConfirmationAnswer, saveModel?.IsOfficialVersion ?? false);

        // The approval state comes from a profile lookup by the echo Id. If DocumentEchoInfo is
        // null, both the document info and SavedFileName are null, yet the result is still
        // Success.
        return new PopulateSaveDialogResultCommand(evtCommand.DocumentEchoInfo?.ToExtensibilityDocumentInfo(documentWithApprovalState))
        {
          Result = ExtensibilityResult.Success,
          OriginalFileName = originalFileName,
          SavedFileName = evtCommand.DocumentEchoInfo?.LocalFileName,
          RaiseEvent = raiseEvent,
          SaveDialogCallBack = ShowSaveDialogResultEvent,
          SaveDialogResult = ShowSaveDialogResult
        };
      }

      if (saveCommand is SaveAsDocumentCommand saveAsCommand)
      {
        DocumentInfo documentInfo = null;
        // Document data is only recovered when OnSuccess is a ShowMessageOnSaveFailCommand.
        // Otherwise the Cancelled result carries a null document.
        if (saveAsCommand.OnSuccess is ShowMessageOnSaveFailCommand showMessageCommand)
        {
          documentInfo = RetrieveDocumentDataFromNotifyStatusModel(showMessageCommand);
          // Hands the caller's parent window handle on to the message command.
          showMessageCommand.ParentWindowHandle = parentWindowHandle;
        }

        return new PopulateSaveDialogResultCommand(documentInfo)
        {
          Result = ExtensibilityResult.Cancelled,
          OriginalFileName = originalFileName,
          SavedFileName = saveAsCommand.SaveFileName,
          RaiseEvent = raiseEvent,
          SaveDialogCallBack = ShowSaveDialogResultEvent,
          SaveDialogResult = ShowSaveDialogResult
        };
      }

      return null;
    }

    [JournalMethod]
    public void ShowSaveDialog([JournalParameter(Name = "file")] string fullFilePath,
      [JournalParameter(Name = "file types")] string supportedExtensions, string selectedExtension,
      [JournalParameter(Name = "navigation path")] string initialNavigationPath = null,
      [JournalParameter(Name = "cabinet")] string cabinetId = null,
      IProfileAttributesCollection attributes = null,
      string documentName = null,
      bool makeOfficial = true,
      string versionDescription = "",
      bool showAllFiles = false,
      [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
      bool showBrowseLocal = false,
      bool raiseEvent = true)
    {
      // Replacing the object first means CheckShowSaveDialogResult never returns the previous
      // call's outcome once a new dialog starts.
      ShowSaveDialogResult = new SaveResult();
      ShowDialogAsync(fullFilePath,
                      supportedExtensions,
                      selectedExtension,
                      (saveCommand, navigationPath, saveModel) => PreparePopulateResultCommand(saveCommand, fullFilePath, parentWindowHandle, raiseEvent, saveModel: saveModel),
                      extensibilityResult => SaveOperationHelper.PopulateSaveErrorResult(this, AsyncEventHelper,
                        ShowSaveDialogResultEvent, ShowSaveDialogResult, extensibilityResult, fullFilePath, raiseEvent),
                      initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, false, versionDescription,
                      showAllFiles, parentWindowHandle, showBrowseLocal, raiseEvent);
    }

    public ISaveResult CheckShowSaveDialogResult()
    {
      return ShowSaveDialogResult;
    }

    /// <summary>
    /// Builds a minimal DocumentInfo from a failure status model, or returns null if the command or
    /// its model is null. The file name joins Name and Extension with a dot, so "report" and "docx"
    /// give "report.docx". A null Version becomes 0, and a null CreatedBy becomes an empty string.
    /// </summary>
    private DocumentInfo RetrieveDocumentDataFromNotifyStatusModel(ShowMessageOnSaveFailCommand showMessageCommand)
    {
      if (showMessageCommand?.StatusModel == null)
        return null;

      return new DocumentInfo
      {
        Identifier = showMessageCommand.StatusModel.Identifier,
        FileName = showMessageCommand.StatusModel.Name + "." + showMessageCommand.StatusModel.Extension,
        Version = showMessageCommand.StatusModel.Version.GetValueOrDefault(),
        CreatedBy = showMessageCommand.StatusModel.CreatedBy ?? string.Empty
      };
    }

    /// <summary>
    /// Explicit interface implementation that forwards to the base method, so callers that hold
    /// only the interface reach it.
    /// </summary>
    void IDocumentSaveDialogProxy2.SetAuthorizationContext(IAuthorizationContext context)
    {
      base.SetAuthorizationContext(context);
    }
  }
}
