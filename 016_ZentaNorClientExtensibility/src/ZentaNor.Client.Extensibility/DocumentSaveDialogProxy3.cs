/*
 * Adds a synchronous save dialog call to the save dialog proxy it inherits from. The method
 * journals its arguments and resets the inherited ShowSaveDialogResult. It then runs the inherited
 * ShowDialog with events turned off, and returns whatever ShowSaveDialogResult holds once
 * ShowDialog returns. A success callback prepares the populate-result command, and an error
 * callback writes the error into the same result object, so the caller gets the outcome from the
 * return value instead of from events.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.Common.Contracts;

namespace ZentaNor.Client.Extensibility
{
    public class DocumentSaveDialogProxy3 : DocumentSaveDialogProxy2, IDocumentSaveDialogProxy3
    {
        /// <summary>
        /// This static lazy field belongs to this class, so the journal decorator is fetched once
        /// on first use and shared by its instances.
        /// </summary>
        private static readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

        /// <summary>
        /// Takes no dependencies of its own and hands all of them to the base proxy.
        /// </summary>
        public DocumentSaveDialogProxy3(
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
            IPlatformConnectionStateProvider platformConnectionStateProvider) : base(container, exceptionLogger, echoingServiceAdapter, dialogFactory, asyncEventHelper, taskFactoryHelper, documentsAdapter, commandExecutorHelper, offlineModeManager, extensibilityDataAdapter, fileNameValidator, platformConnectionStateProvider)
        {
        }

        #region Public methods
        [JournalMethod]
        public ISaveResult ShowSaveDialogSynchronously([JournalParameter(Name = "file")] string fullFilePath, [JournalParameter(Name = "file types")] string supportedExtensions, string selectedExtension,
            [JournalParameter(Name = "navigation path")] string initialNavigationPath = null, [JournalParameter(Name = "cabinet")] string cabinetId = null, IProfileAttributesCollection attributes = null,
            string documentName = null,
            bool makeOfficial = true, string versionDescription = "", bool showAllFiles = false, [JournalParameter(Name = "parent window")] nint? parentWindowHandle = null, bool showBrowseLocal = false)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation()
            {
                Instance = this, Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[]
                {
                    fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes,
                    documentName, makeOfficial, versionDescription, showAllFiles,
                    parentWindowHandle, showBrowseLocal
                }
            });

            // A new result is assigned before the dialog runs, so the returned object never
            // carries a previous call's outcome.
            ShowSaveDialogResult = new SaveResult();

            // raiseEvent is false on both the success command and the dialog call, so no save
            // events are raised here. The error callback writes into ShowSaveDialogResult with no
            // event handler attached, and isSubVersion is fixed to false.
            ShowDialog(fullFilePath, supportedExtensions, selectedExtension,
                (saveCommand, navigationPath, saveModel) =>
                    PreparePopulateResultCommand(saveCommand, fullFilePath, parentWindowHandle, raiseEvent: false, saveModel: saveModel),
                extensibilityResult => SaveOperationHelper.PopulateSaveErrorResult(this, AsyncEventHelper, null,
                    ShowSaveDialogResult, extensibilityResult, fullFilePath), initialNavigationPath, cabinetId,
                attributes, documentName, makeOfficial, raiseEvent: false, versionDescription: versionDescription, showAllFiles: showAllFiles, parentWindowHandle: parentWindowHandle, showBrowseLocal: showBrowseLocal, isSubVersion: false);

            // The caller gets the inherited property's current object, the same one the callbacks
            // above were given.
            return ShowSaveDialogResult;
        }
        #endregion

        #region Explicit interface implementations
        /// <summary>
        /// Forwards to the base class, which stores the authorization context.
        /// </summary>
        void IDocumentSaveDialogProxy3.SetAuthorizationContext(IAuthorizationContext context) => base.SetAuthorizationContext(context);
        #endregion
    }
}
