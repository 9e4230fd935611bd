/*
 * Offers three ways to run a save dialog with sub-versioning and report the result. SaveAs and
 * ShowSaveDialog go through the base ShowDialogAsync. Each one first replaces its own result
 * field, which CheckResult and CheckShowSaveDialogResult read back, and each reports through its
 * own event. SaveAs hands the after-save command to SaveOperationHelper.ConfigureSaveCommand,
 * together with a check-in flag and an optional save-target handler. ShowSaveDialog hands it to
 * PreparePopulateResultCommand. ShowSaveDialogSynchronously calls the base ShowDialog with a local
 * result, no event handler and raiseEvent false, and returns that result.
 * PreparePopulateResultCommand takes the event handler and result target as arguments, which lets
 * the asynchronous and synchronous paths share it.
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

namespace ZentaNor.Client.Extensibility
{
  public class DocumentSaveDialogWithSubVersioningProxy : DocumentSaveDialogProxyBase, IDocumentSaveDialogWithSubVersioningProxy
  {
    private readonly IExtensibilityDataAdapter extensibilityDataAdapter;
    /// <summary>
    /// The same adapter is also passed to the base constructor. Here it is used for the profile
    /// lookup in PreparePopulateResultCommand.
    /// </summary>
    private readonly IZentaNorAdapter zentaNorAdapter;
    
    /// <summary>
    /// Kept separate from showSaveDialogResult so that a SaveAs and a ShowSaveDialog each report
    /// into their own object. CheckResult returns this one.
    /// </summary>
    private ISaveWithSubVersioningResult saveAsResult;
    /// <summary>
    /// Returned by CheckShowSaveDialogResult and replaced at the start of each ShowSaveDialog.
    /// </summary>
    private ISaveWithSubVersioningResult showSaveDialogResult;
    
    public event SaveWithSubVersioningResultEventHandler SaveAsResultEvent;

    /// <summary>
    /// SaveAs passes this handler on only when useCustomSaveTargetSelectedLogic is true.
    /// </summary>
    public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent;

    public event SaveWithSubVersioningResultEventHandler ShowSaveDialogResultEvent;

    public DocumentSaveDialogWithSubVersioningProxy(IInjectionContainer container,
      IExceptionLogger exceptionLogger,
      IEchoingServiceAdapter echoingServiceAdapter,
      IExtensibilityDialogFactory dialogFactory,
      AsyncEventHelper asyncEventHelper,
      ITaskFactoryHelper taskFactoryHelper,
      IZentaNorAdapter zentaNorAdapter,
      CommandExecutorHelper commandExecutorHelper,
      IOfflineModeManager offlineModeManager,
      IExtensibilityDataAdapter extensibilityDataAdapter,
      IFileNameValidator fileNameValidator,
      IPlatformConnectionStateProvider platformConnectionStateProvider)
      : base(container,
        exceptionLogger,
        echoingServiceAdapter,
        dialogFactory,
        asyncEventHelper,
        taskFactoryHelper,
        zentaNorAdapter,
        commandExecutorHelper,
        offlineModeManager,
        fileNameValidator,
        platformConnectionStateProvider)
    {
      this.extensibilityDataAdapter = extensibilityDataAdapter;
      this.zentaNorAdapter = zentaNorAdapter;
    }

    /// <summary>
    /// Maps a SavingEventCommand to Success and a SaveAsDocumentCommand to Cancelled, and returns
    /// null for any other command. The caller supplies the callback and result object.
    /// ShowSaveDialog passes its event and field. The synchronous path passes null, a local result
    /// and raiseEvent false, so no event is raised.
    /// </summary>
    public BaseAfterSaveCommand PreparePopulateResultCommand(BaseAfterSaveCommand saveCommand, string originalFileName, IntPtr? parentWindowHandle, SaveWithSubVersioningResultEventHandler saveWithSubVersioningCallBack, ISaveWithSubVersioningResult saveWithSubVersioningResult, bool raiseEvent = true, SaveModel saveModel = null)
    {
      if (saveCommand is SavingEventCommand evtCommand)
      {
        var documentWithApprovalState = SaveOperationHelper.GetDocumentProfile(zentaNorAdapter, evtCommand.DocumentEchoInfo?.Id);
        // Records the save-as outcome for the saved local file. A null saveModel turns every flag
        // into false, and turns the official version and overwrite answer into null.
        extensibilityDataAdapter.AddExtensibilitySaveAsResultForDocument(evtCommand.DocumentEchoInfo?.LocalFileName, saveModel?.IsNew ?? false, saveModel?.IsNewVersion ?? false, saveModel?.IsNewCopy ?? false, saveModel?.OriginalDocumentOfficialVersion, saveModel?.OverwriteConfirmationAnswer, saveModel?.IsOfficialVersion ?? false);

        // Unlike the non-versioned proxy, the conversion also receives the echo info's
        // VersionLabel. A null DocumentEchoInfo gives a null document and a null SavedFileName
        // while still reporting Success.
        return new PopulateSaveDialogWithSubVersioningCommand(
          evtCommand.DocumentEchoInfo?.ToExtensibilityDocumentInfo3(documentWithApprovalState, evtCommand.DocumentEchoInfo?.VersionLabel))
        {
          Result = ExtensibilityResult.Success,
          OriginalFileName = originalFileName,
          SavedFileName = evtCommand.DocumentEchoInfo?.LocalFileName,
          RaiseEvent = raiseEvent,
          SaveWithSubVersioningCallBack = saveWithSubVersioningCallBack,
          SaveWithSubVersioningResult = saveWithSubVersioningResult
        };
      }

      if (saveCommand is SaveAsDocumentCommand saveAsCommand)
      {
        DocumentInfo3 documentInfo = null;
        // Document data, including the version label, is only recovered when OnSuccess is a
        // ShowMessageOnSaveFailCommand. Otherwise the Cancelled result carries null.
        if (saveAsCommand.OnSuccess is ShowMessageOnSaveFailCommand showMessageCommand)
        {
          documentInfo = RetrieveDocumentDataFromNotifyStatusModel(showMessageCommand);
          // Hands the caller's parent window handle on to the message command.
          showMessageCommand.ParentWindowHandle = parentWindowHandle;
        }

        return new PopulateSaveDialogWithSubVersioningCommand(documentInfo)
        {
          Result = ExtensibilityResult.Cancelled,
          OriginalFileName = originalFileName,
          SavedFileName = saveAsCommand.SaveFileName,
          RaiseEvent = raiseEvent,
          SaveWithSubVersioningCallBack = saveWithSubVersioningCallBack,
          SaveWithSubVersioningResult = saveWithSubVersioningResult
        };
      }

      // Any other command type yields no populate command.
      return null;
    }

    public ISaveWithSubVersioningResult CheckResult()
    {
      return saveAsResult;
    }

    [JournalMethod]
    public void SaveAs([JournalParameter(Name = "file")] string fullFilePath, [JournalParameter(Name = "file types")] string supportedExtensions, string selectedExtension, [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, [JournalParameter(Name = "cabinet")] string cabinetId = null,
                        IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false, bool makeOfficial = true, bool isSubVersion = false, string descr = "",
                        [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false, bool showBrowseLocal = false, bool raiseEvent = true)
    {
      // A fresh result per call, so CheckResult does not return an earlier SaveAs outcome once a
      // new one starts.
      saveAsResult = new SaveWithSubVersioningResult();

      ShowDialogAsync(fullFilePath,
                      supportedExtensions,
                      selectedExtension,
                      (saveCommand, navigationPath, saveModel) =>
                      {
                        // Gathers what the result-population step needs. The saveAsResult field
                        // and SaveAsResultEvent are read when the dialog invokes this callback,
                        // not when SaveAs is called.
                        var populateData = new PopulateApiSaveResultData
                        {
                          EventSender = this,
                          SaveWithSubVersioningCallBack = SaveAsResultEvent,
                          SaveWithSubVersioningResult = saveAsResult,
                          OriginalFileName = fullFilePath,
                          RaiseEvent = raiseEvent
                        };

                        // ConfigureSaveCommand receives the base DocumentsAdapter, the check-in
                        // flag and the navigation path chosen in the dialog. It receives
                        // SaveTargetSelectedEvent only when custom target logic is requested, and
                        // null otherwise.
                        return SaveOperationHelper.ConfigureSaveCommand(DocumentsAdapter, saveCommand, populateData, checkin, useCustomSaveTargetSelectedLogic ? SaveTargetSelectedEvent : null, this, navigationPath);
                      },
                      extensibilityResult => SaveOperationHelper.PopulateSaveErrorResult(this, AsyncEventHelper,
                          SaveAsResultEvent, saveAsResult, extensibilityResult, fullFilePath, raiseEvent),
                      initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, isSubVersion, descr,
                      false, parentWindowHandle, showBrowseLocal, raiseEvent);
    }

    public ISaveWithSubVersioningResult CheckShowSaveDialogResult()
    {
      return showSaveDialogResult;
    }

    [JournalMethod]
    public void ShowSaveDialog([JournalParameter(Name = "file")] string fullFilePath, [JournalParameter(Name = "file types")] string supportedExtensions, string selectedExtension, [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, [JournalParameter(Name = "cabinet")] string cabinetId = null,
                               IProfileAttributesCollection attributes = null,
                               string documentName = null,
                               bool makeOfficial = true,
                               bool isSubVersion = false,
                               string versionDescription = "",
                               bool showAllFiles = false, 
                               [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
                               bool showBrowseLocal = false,
                               bool raiseEvent = true)
    {
      // Replaced before the dialog opens so CheckShowSaveDialogResult reflects only this call.
      showSaveDialogResult = new SaveWithSubVersioningResult();

      ShowDialogAsync(fullFilePath,
                      supportedExtensions,
                      selectedExtension,
                      (saveCommand, navigationPath, saveModel) =>
                        PreparePopulateResultCommand(saveCommand, fullFilePath, parentWindowHandle, ShowSaveDialogResultEvent, showSaveDialogResult, raiseEvent, saveModel),
                      extensibilityResult => SaveOperationHelper.PopulateSaveErrorResult(this, AsyncEventHelper,
                          ShowSaveDialogResultEvent, showSaveDialogResult, extensibilityResult, fullFilePath, raiseEvent),
                      initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, isSubVersion, versionDescription,
                      showAllFiles, parentWindowHandle, showBrowseLocal, raiseEvent);
    }

    [JournalMethod]
    public ISaveWithSubVersioningResult ShowSaveDialogSynchronously([JournalParameter(Name = "file")] string fullFilePath, [JournalParameter(Name = "file types")] string supportedExtensions, string selectedExtension, [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, [JournalParameter(Name = "cabinet")] string cabinetId = null,
                                                                    IProfileAttributesCollection attributes = null,
                                                                    string documentName = null,
                                                                    bool makeOfficial = true,
                                                                    bool isSubVersion = false,
                                                                    string versionDescription = "",
                                                                    bool showAllFiles = false,
                                                                    [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
                                                                    bool showBrowseLocal = false)
    {
      // This local hides the field of the same name, so this path never changes what
      // CheckShowSaveDialogResult returns.
      var showSaveDialogResult = new SaveWithSubVersioningResult();

      // Uses ShowDialog rather than ShowDialogAsync. The handler is null and raiseEvent is false
      // on every argument, so results go only into the local object. The caller gets whatever the
      // callbacks have filled in by the time ShowDialog returns.
      ShowDialog(fullFilePath,
                 supportedExtensions,
                 selectedExtension,
                 (saveCommand, navigationPath, saveModel) => PreparePopulateResultCommand(saveCommand, fullFilePath, parentWindowHandle, null, showSaveDialogResult, false, saveModel),
                 extensibilityResult => SaveOperationHelper.PopulateSaveErrorResult(this, AsyncEventHelper,
                   null, showSaveDialogResult, extensibilityResult, fullFilePath, false),
                 initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, isSubVersion, versionDescription,
                 showAllFiles, parentWindowHandle, showBrowseLocal, false);

      return showSaveDialogResult;
    }

    /// <summary>
    /// Static counterpart of the DocumentInfo builder that also copies VersionLabel, with null
    /// becoming an empty string. The file name is Name plus "." plus Extension, a null Version
    /// becomes 0, and a null command or status model returns null.
    /// </summary>
    private static DocumentInfo3 RetrieveDocumentDataFromNotifyStatusModel(ShowMessageOnSaveFailCommand showMessageCommand)
    {
      if (showMessageCommand?.StatusModel == null)
        return null;

      return new DocumentInfo3
      {
        Identifier = showMessageCommand.StatusModel.Identifier,
        FileName = showMessageCommand.StatusModel.Name + "." + showMessageCommand.StatusModel.Extension,
        Version = showMessageCommand.StatusModel.Version.GetValueOrDefault(),
        VersionLabel = showMessageCommand.StatusModel.VersionLabel ?? string.Empty,
        CreatedBy = showMessageCommand.StatusModel.CreatedBy ?? string.Empty
      };
    }

    /// <summary>
    /// Explicit interface implementation that forwards to the base SetAuthorizationContext.
    /// </summary>
    void IDocumentSaveDialogWithSubVersioningProxy.SetAuthorizationContext(IAuthorizationContext context)
    {
      base.SetAuthorizationContext(context);
    }
  }
}
