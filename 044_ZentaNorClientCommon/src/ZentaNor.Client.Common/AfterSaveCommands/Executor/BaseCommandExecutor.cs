/*
 * Template for after-save command executors. A subclass supplies Operation, and Execute wraps it,
 * picking the command's OnSuccess or OnFail follow-up and running that follow-up's executor
 * through CommandExecutorHelper. A follow-up can carry its own follow-ups, so commands form a
 * chain that runs depth-first. Initialize and BuildUp must both run before Execute, because the
 * catch path uses ExceptionLogger.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    /// <summary>
    /// BaseCommand executor class, which every command should inherit from.
    /// </summary>
    /// <typeparam name="T">The command model type.</typeparam>
    public abstract class BaseCommandExecutor<T> : ICommandExecutor where T:BaseAfterSaveCommand
    {
        /// <summary>
        /// Heart of the Command.
        /// </summary>
    	protected abstract bool Operation();

    	/// <summary>
    	/// When the executor comes from GetExecutor, Initialize overwrites CommandModel right after
    	/// construction, so the commandModel given here is replaced.
    	/// </summary>
    	protected BaseCommandExecutor(T commandModel, CommandExecutorHelper executorHelper)
        {
            CommandModel = commandModel;
	        CommandExecutorHelper = executorHelper;
        }

	    public IExceptionLogger ExceptionLogger { get; set; }

        public T CommandModel { get; set; }
        public CommandExecutorHelper CommandExecutorHelper { get; set; }

        /// <summary>
        /// Returns true only when Operation succeeds and the whole OnSuccess chain (if any) also
        /// returns true. Every other outcome returns false.
        /// </summary>
        public bool Execute()
        {
            try
            {
                if (Operation())
                {
                    // The follow-up's Execute result becomes this result, so one failing step
                    // anywhere on the success chain makes the whole chain report false. True is
                    // passed to NullCheck as the fallback value.
                    return CommandModel.OnSuccess.NullCheck(os => CommandExecutorHelper.GetExecutor(os).NullCheck(exec => exec.Execute(), result: true), true);
                }
	            // The OnFail chain's result is discarded; a failed Operation yields false whatever
	            // the follow-up returns.
	            CommandModel.OnFail.NullCheck(of => CommandExecutorHelper.GetExecutor(of).NullCheck(exec => exec.Execute(), result: false), false);
	            return false;
            }
            catch (System.Exception ex)
            {
                // Lands here for exceptions from Operation and from resolving or running the
                // OnSuccess chain. The exception is logged and then OnFail runs; an exception
                // thrown by that OnFail run is not caught.
                ExceptionLogger.Log(ex, true, false);
				CommandModel.OnFail.NullCheck(of => CommandExecutorHelper.GetExecutor(of).NullCheck(exec => exec.Execute(), result: false), false);
				return false;
            }
            
        }

        public void Initialize(BaseAfterSaveCommand command)
        {
            // Throws InvalidCastException when the command is not a T.
            CommandModel = (T) command;
        }

        public virtual void BuildUp(IInjectionContainer container)
        {
            // Overrides resolve their own services and then call this method, so the logger is set
            // as well.
            ExceptionLogger = container.Resolve<IExceptionLogger>();
        }


    }
}
