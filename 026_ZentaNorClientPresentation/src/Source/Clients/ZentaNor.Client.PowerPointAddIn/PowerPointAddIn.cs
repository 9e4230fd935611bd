/*
 * Adds PowerPoint-specific save bookkeeping to the document add-in base, keyed by each document's
 * FileName. OpenStandardSaveDialog records a name before delegating to the base. The next Save for
 * that name consumes the record and reports Success without running the base save. Successful
 * plain saves that go through the base are recorded in a second list, which
 * CheckSilentSavingStandardOperationExists consumes one entry at a time.
 */
using System.Collections.Generic;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.PowerPointAddIn;

public class PowerPointAddIn : DocumentApplicationAddInBase
{
    /// <summary>
    /// Names whose standard save dialog was opened through OpenStandardSaveDialog and not yet
    /// consumed by Save; the Contains check there keeps each name in the list at most once.
    /// </summary>
    private readonly List<string> openingStandardDialog;
    /// <summary>
    /// Names of successful non-Save-As saves done by the base; Save adds without checking, so a
    /// name can appear more than once.
    /// </summary>
    private readonly List<string> silentSavingStandardOperations;

    public PowerPointAddIn(
        IOfficeApplication officeApplication,
        IEchoingServiceAdapter adapter,
        IExceptionLogger exceptionLogger,
        IMessageProvider messageProvider,
        IDialogFactory dialogFactory,
        INotificationAdapter notificationAdapter,
        IOfflineModeManager offlineModeManager,
        IEventStream globalEvents,
        CommandExecutorHelper commandExecutorHelper,
        INdFileExplorerAdapter ndAdapter,
        IProcessesHelper processHelper,
        IInternetConnectionAdapter internetConnectionAdapter,
        IInjectionContainer injectionContainer,
        IPredefinedSaveOptionsHelper predefinedAttributesHelper,
        ITaskFactoryHelper taskFactoryHelper,
        IEnvironmentHelper environmentHelperProxy,
        IDlpRuleChecker dlpRuleChecker,
        ISplunkEventsPublisher splunkEventsPublisher,
        ViewModelFactory viewModelFactory,
        IPromptIfEmptyHelper promptIfEmptyHelper,
        IDocumentSaveProcessesManager documentSaveProcessesManager,
        IFileNameValidator fileNameValidator,
        IUnsavedChangesEventsHelper unsavedChangesEventsHelper,
        IPlatformConnectionStateProvider platformConnectionStateProvider,
        IAddInSettings addInSettings,
        IOfficeAppSettings officeAppSettings,
        ILocalFoldersAccessSettings localFoldersAccessSettings)
        : base(
            officeApplication,
            adapter,
            exceptionLogger,
            messageProvider,
            dialogFactory,
            notificationAdapter,
            offlineModeManager,
            globalEvents,
            commandExecutorHelper,
            ndAdapter,
            processHelper,
            internetConnectionAdapter,
            injectionContainer,
            predefinedAttributesHelper,
            taskFactoryHelper,
            environmentHelperProxy,
            splunkEventsPublisher,
            dlpRuleChecker,
            viewModelFactory,
            promptIfEmptyHelper,
            documentSaveProcessesManager,
            fileNameValidator,
            unsavedChangesEventsHelper,
            platformConnectionStateProvider,
            addInSettings,
            officeAppSettings,
            localFoldersAccessSettings)
    {
        openingStandardDialog = new List<string>();
        silentSavingStandardOperations = new List<string>();
    }

    /// <summary>
    /// Tells the base that this add-in runs in PowerPoint.
    /// </summary>
    protected override AddInApplicationType AddInApplicationType => AddInApplicationType.MsPowerPoint;

    public override SaveDialogResult Save(IOfficeDocument document, bool isSaveAs, DocumentTypeFilterItem saveForma = null)
    {
        string filename = ((IDocument)document).FileName;
        // Shares the lock with OpenStandardSaveDialog, so removing a marker cannot interleave with
        // adding one.
        lock (openingStandardDialog)
        {
            // Example: after OpenStandardSaveDialog added "a.pptx", this removes it and returns
            // Success; a second Save for "a.pptx" then goes to the base save.
            if (openingStandardDialog.Remove(filename))
            {
                return SaveDialogResult.Success;
            }
        }
        SaveDialogResult result = base.Save(document, isSaveAs, saveForma);
        // Save As results and unsuccessful results are not recorded.
        if (result == SaveDialogResult.Success && !isSaveAs)
        {
            silentSavingStandardOperations.Add(filename);
        }
        return result;
    }

    protected override bool OpenStandardSaveDialog(IOfficeDocument document)
    {
        string filename = ((IDocument)document).FileName;
        lock (openingStandardDialog)
        {
            // A marker already present means a dialog for this name is pending, so false is
            // returned and the base is not called again.
            if (openingStandardDialog.Contains(filename))
            {
                return false;
            }
            openingStandardDialog.Add(filename);
        }
        return base.OpenStandardSaveDialog(document);
    }

    public bool CheckSilentSavingStandardOperationExists(string fileName)
    {
        // Remove drops one occurrence, so two recorded saves of one name make two calls return
        // true and the third false.
        if (silentSavingStandardOperations.Contains(fileName))
        {
            silentSavingStandardOperations.Remove(fileName);
            return true;
        }
        return false;
    }
}
