/*
 * Holds the executors that run save-related commands for API-driven saves, together with the table
 * that maps each command model type to the executor type handling it. Each executor wraps one
 * command model and does its work in Operation, returning whether the step succeeded. Some
 * executors report results back through PopulateApiSaveResultHelper or AsyncEventHelper, and
 * others invoke a save-target callback carried on the command. ApiSaveAsCommandExecutor also needs
 * its adapter resolved in BuildUp before Operation can copy and close files.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Extensibility
{
    internal class ApiPopulateSaveFailedResultCommandExecutor : BaseCommandExecutor<ApiPopulateSaveFailedResultCommand>
    {
        private readonly AsyncEventHelper asyncEventHelper;

        public ApiPopulateSaveFailedResultCommandExecutor(ApiPopulateSaveFailedResultCommand commandModel, CommandExecutorHelper executorHelper, AsyncEventHelper asyncEventHelper)
            : base(commandModel, executorHelper)
        {
            this.asyncEventHelper = asyncEventHelper;
        }

        /// <summary>
        /// Reports a SaveFailed result with no document echo info. It returns true whatever
        /// happens, so a failure being reported does not count as a failed step.
        /// </summary>
        protected override bool Operation()
        {
            PopulateApiSaveResultHelper.PopulateApiSaveResult(asyncEventHelper, null, CommandModel.PopulateApiSaveResultData, ExtensibilityResult.SaveFailed);
            return true;
        }
    }

    internal class ApiSaveDocumentCommandExecutor : BaseCommandExecutor<SaveDocumentCommand>
    {
        public ApiSaveDocumentCommandExecutor(SaveDocumentCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
        {
        }

        /// <summary>
        /// With no handler attached, this step does nothing and succeeds. Any exception from the
        /// handler is swallowed and turned into false.
        /// </summary>
        protected override bool Operation()
        {
            // setting up default file name.
            if (CommandModel.SaveTargetSelectedHandler != null)
            {
                try
                {
                    // The same full file name is passed as both the initial and the selected
                    // target, so the handler sees a save in place.
                    CommandModel.SaveTargetSelectedHandler(this, new SaveTargetSelectedEventArg(CommandModel.FullFileName, CommandModel.FullFileName));
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }
    }

    public class PopulateSaveDialogResultCommandExecutor : BaseCommandExecutor<PopulateSaveDialogResultCommand>
    {
        private readonly AsyncEventHelper asyncEventHelper;

        public PopulateSaveDialogResultCommandExecutor(PopulateSaveDialogResultCommand commandModel, CommandExecutorHelper executorHelper, AsyncEventHelper asyncEventHelper)
            : base(commandModel, executorHelper)
        {
            this.asyncEventHelper = asyncEventHelper;
        }

        /// <summary>
        /// The result object is initialized first, then the callback may be raised. RaiseAsyncEvent
        /// receives a check that the callback is set and the call to make. Returns true whether or
        /// not an event is raised.
        /// </summary>
        protected override bool Operation()
        {
            var cmd = CommandModel;

            // reassigning result value
            cmd.SaveDialogResult.NullCheck(i => i.InitializeResult(cmd.Result, cmd.OriginalFileName, 
                                                                               cmd.SavedFileName, cmd.DocumentInfo));
            if (cmd.RaiseEvent)
            {
                asyncEventHelper.RaiseAsyncEvent(() => cmd.SaveDialogCallBack != null,
                    () => cmd.SaveDialogCallBack(this, new SaveEventArg(cmd.Result, cmd.OriginalFileName, 
                                                                        cmd.SavedFileName, cmd.DocumentInfo)));
            }

            return true;
        }
    }

    public static class ApiCommandMapping
    {
        /// <summary>
        /// Five command types, UpdateTitle, UpdateStamp, CloseDocument, RunMacro and SavingEvent,
        /// map to EmptyCommandExecutor. Those commands do no work on this path. Each command type
        /// can appear only once, because a repeated key throws when the static initializer runs.
        /// </summary>
        private static readonly Dictionary<Type, Type> mapping = new Dictionary<Type, Type>
        {
            { typeof(UpdateTitleCommand), typeof(EmptyCommandExecutor) },
            { typeof(UpdateStampCommand), typeof(EmptyCommandExecutor) },
            { typeof(CloseDocumentCommand), typeof(EmptyCommandExecutor) },
            { typeof(DeleteDocumentCommand), typeof(DeleteDocumentCommandExecutor) },
            { typeof(DeleteVersionCommand), typeof(DeleteVersionCommandExecutor) },
            { typeof(RunMacroCommand), typeof(EmptyCommandExecutor) },
            { typeof(SaveAsDocumentCommand), typeof(ApiSaveAsCommandExecutor) },
            { typeof(SavedEventCommand), typeof(ApiSavedEventCommandExecutor) },
            { typeof(SaveDocumentCommand), typeof(ApiSaveDocumentCommandExecutor) },
            { typeof(SavingEventCommand), typeof(EmptyCommandExecutor) },
            { typeof(ShowMessageOnSaveFailCommand), typeof(ApiShowMessageOnSaveFailCommandExecutor) },
            { typeof(UploadDocumentCommand), typeof(UploadDocumentCommandExecutor) },
            { typeof(ShowUnofficialCreatedCommand), typeof(ShowUnofficialCreatedCommandExecutor)},
            { typeof(ApiCheckinDocumentCommand), typeof(ApiCheckinDocumentCommandExecutor) },
            { typeof(PopulateSaveDialogResultCommand), typeof(PopulateSaveDialogResultCommandExecutor) },
            { typeof(ApiPopulateSaveFailedResultCommand), typeof(ApiPopulateSaveFailedResultCommandExecutor) },
            { typeof(PopulateSaveDialogWithSubVersioningCommand), typeof(PopulateSaveDialogWithSubVersioningCommandExecutor) }
        };

        /// <summary>
        /// This returns the same mutable dictionary every time, so any entry a caller adds or
        /// changes affects every later lookup.
        /// </summary>
        public static Dictionary<Type, Type> Mapping => mapping;
    }

    internal class ApiSaveAsCommandExecutor : BaseCommandExecutor<SaveAsDocumentCommand>
    {
        public ApiSaveAsCommandExecutor(SaveAsDocumentCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
        {
        }

        public IEchoingServiceAdapter Adapter { get; set; }

        /// <summary>
        /// The adapter is resolved before base.BuildUp runs. Operation needs it only on the copy
        /// path, and it stays null if BuildUp is never called.
        /// </summary>
        public override void BuildUp(IInjectionContainer container)
        {
            Adapter = container.Resolve<IEchoingServiceAdapter>();
            base.BuildUp(container);
        }

        protected override bool Operation()
        {
            // A caller-supplied handler takes over the whole save: no file is copied here, and a
            // handler exception turns into false.
            if (CommandModel.SaveTargetSelectedHandler != null)
            {
                try
                {
                    CommandModel.SaveTargetSelectedHandler(this, new SaveTargetSelectedEventArg(CommandModel.InitialFileName, CommandModel.SaveFileName));
                }
                catch
                {
                    return false;
                }
            }
            else if (!CommandModel.InitialFileName.Equals(CommandModel.SaveFileName, StringComparison.OrdinalIgnoreCase))
            {
                // Copies the file over any existing file at the target, then passes the initial
                // file name to the adapter's ProcessDocumentClosure.
                System.IO.File.Copy(CommandModel.InitialFileName, CommandModel.SaveFileName, true);
                Adapter.ProcessDocumentClosure(CommandModel.InitialFileName, false, true, false, false, false, null, false, false);
            }

            return true;
        }
    }

    public class ApiSavedEventCommandExecutor : BaseCommandExecutor<SavedEventCommand>
    {
        private readonly AsyncEventHelper asyncEventHelper;

        public ApiSavedEventCommandExecutor(SavedEventCommand commandModel, CommandExecutorHelper executorHelper, AsyncEventHelper asyncEventHelper)
            : base(commandModel, executorHelper)
        {
            this.asyncEventHelper = asyncEventHelper;
        }

        protected override bool Operation()
        {
           // Passes the command's DocumentEchoInfo to the helper without an explicit result
           // argument, unlike the save-failed executor, which passes null echo info and
           // SaveFailed.
           PopulateApiSaveResultHelper.PopulateApiSaveResult(asyncEventHelper, CommandModel.DocumentEchoInfo, CommandModel.PopulateApiSaveResultData);
            return true;
        }
    }
}
