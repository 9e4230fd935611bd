/*
 * Runs a fixed VBA macro in the host application, passing it a document-info object built from the
 * command's echo info. BuildUp resolves the application and a dialog factory. Operation acts only
 * when the application also implements IVbaMacro. Any exception raised while building the info or
 * running the macro is logged and shown to the user as a warning box rather than propagated.
 */
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Properties;
using ZentaNor.IoC.Interfaces;
using System;
using System.Windows;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class RunMacroCommandExecutor : BaseCommandExecutor<RunMacroCommand>
    {
        /// <summary>
        /// Name of the macro passed to RunMacro; it is also inserted into the error message text.
        /// </summary>
        private const string NdMacro = "ndBeforeSaveAs";

        public RunMacroCommandExecutor(RunMacroCommand commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }

        public IMultiDocumentApplication OfficeApplication { get; set; }
        public IDialogFactory DialogFactory { get; set; }

        public override void BuildUp(IInjectionContainer container)
        {
            OfficeApplication = container.Resolve<IMultiDocumentApplication>();
            DialogFactory = container.Resolve<IDialogFactory>();
            base.BuildUp(container);
        }

        protected override bool Operation()
        {
            try
            {
                // Applications that do not support macros are skipped without any message, and the
                // command still reports success.
                if (OfficeApplication is IVbaMacro macroableApplication)
                {
                    var ndDocInfo = new NdDocumentInfo
                    {
                        Identifier = CommandModel.DocumentEchoInfo.NdDocumentEchoInfo.Identifier,
                        Version = CommandModel.DocumentEchoInfo.Version,
                        FileName = CommandModel.DocumentEchoInfo.NdDocumentEchoInfo.FileName,
                        ProfileAttributes = new NdProfileAttributesCollection(),
                        LastModified = CommandModel.DocumentEchoInfo.Modified
                    };

                    // Profile attributes arrive as text in the echo info and are parsed into the
                    // empty collection created just above, so that collection must exist before
                    // this call.
                    ndDocInfo.ProfileAttributes.InitializeFromTextualRepresentation(CommandModel.DocumentEchoInfo.NdDocumentEchoInfo.ProfileAttributes);

                    macroableApplication.RunMacro(NdMacro, ndDocInfo);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex, true, false);
                DialogFactory.ShowMessageBox(
                    string.Format(Resources.RunMacroError, NdMacro, ex.Message),
                    Resources.DialogCaption, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, false);
            }

            // True is returned even when the macro failed, because the catch block swallows the
            // exception.
            return true;
        }
    }
}
