/*
 * Closes a document through the echoing service adapter and always reports the outcome to the API
 * save-result helper, even when the closure throws. BuildUp must run before Operation, because it
 * resolves the Adapter that Operation calls.
 */
namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    using Contracts;
    using Contracts.AfterSaveCommands.Model;
    using Contracts.Interfaces;
    using Helpers;
    using IoC.Interfaces;
    using ZentaNor.Client.COM;

    public class ApiCheckinDocumentCommandExecutor : BaseCommandExecutor<ApiCheckinDocumentCommand>
    {
        private readonly AsyncEventHelper asyncEventHelper;

        public ApiCheckinDocumentCommandExecutor(ApiCheckinDocumentCommand commandModel, CommandExecutorHelper executorHelper, AsyncEventHelper asyncEventHelper) : base(commandModel, executorHelper)
        {
            this.asyncEventHelper = asyncEventHelper;
        }

        public IEchoingServiceAdapter Adapter { get; set; }

        /// <inheritdoc />
        public override void BuildUp(IInjectionContainer container)
        {
            Adapter = container.Resolve<IEchoingServiceAdapter>();
            base.BuildUp(container);
        }

        protected override bool Operation()
        {
            // Starts as SaveFailed so that, if ProcessDocumentClosure throws, the finally block
            // reports a failure before the exception leaves the method.
            var result = ExtensibilityResult.SaveFailed;
            try
            {
                Adapter.ProcessDocumentClosure(CommandModel.DocumentEchoInfo.LocalFileName);
                // Set only after the closure returns normally.
                result = ExtensibilityResult.Ok;
            }
            finally
            {
                PopulateApiSaveResultHelper.PopulateApiSaveResult(asyncEventHelper, CommandModel.DocumentEchoInfo, CommandModel.PopulateApiSaveResultData, result);
            }

            // Reached only on success; on failure the exception propagates after the result has
            // been reported.
            return true;
        }
    }
}
