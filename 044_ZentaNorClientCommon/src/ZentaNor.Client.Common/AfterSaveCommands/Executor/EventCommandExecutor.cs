/*
 * Turns an event command into a message on the global event stream. BuildUp resolves the event
 * stream and the multi-document application from the container before calling the base BuildUp.
 * Operation then looks up the open document by the command's full file name and, when one is
 * found, pushes a new TMessage carrying that document with the command's echo info and cached
 * document. Subclasses only fix the command and message types.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public abstract class EventCommandExecutor<TCommandType, TMessage>
        : BaseCommandExecutor<TCommandType>
            where TCommandType : EventCommandBase
            where TMessage : DocumentMessageBase, new()
    {
        protected EventCommandExecutor(TCommandType commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }

        public IEventStream GlobalEvents { get; set; }

        public IMultiDocumentApplication OfficeAppication { get; set; }

        public override void BuildUp(IInjectionContainer container)
        {
            GlobalEvents = container.Resolve<IEventStream>();
            OfficeAppication = container.Resolve<IMultiDocumentApplication>();
            base.BuildUp(container);
        }

        /// <summary>
        /// Returns true whether or not a message was pushed; when GetDocument finds no document,
        /// nothing is sent and no error is raised.
        /// </summary>
        protected override bool Operation()
        {
            var document = OfficeAppication.GetDocument(CommandModel.FullFileName);
            if (document != null)
            {
                GlobalEvents.Push(new TMessage
                {
                    Document = document,
                    DocumentEchoInfo = CommandModel.DocumentEchoInfo,
                    CachedDocument = CommandModel.CachedDocument,
                });
            }

            return true;
        }
    }
}
