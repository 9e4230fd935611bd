/*
 * Declares the three calls an after-save command executor exposes: wiring dependencies from a
 * container, setup from a command model, and execution returning a bool.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public interface ICommandExecutor
    {
        bool Execute();

        void Initialize(BaseAfterSaveCommand command);

        void BuildUp(IInjectionContainer container);
    }
}
