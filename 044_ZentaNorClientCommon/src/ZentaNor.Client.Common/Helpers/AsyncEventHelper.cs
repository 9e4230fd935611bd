/*
 * Evaluates executeCondition synchronously on the calling thread. Only when it returns true, a
 * wrapper around executeAction is handed to taskFactoryHelper.StartNew; when it is false, nothing
 * is started.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SimpleInjector.Attributes;

namespace ZentaNor.Client.Common.Helpers
{
    [Export(typeof(AsyncEventHelper))]
    public class AsyncEventHelper
    {
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IExceptionLogger exceptionLogger;
        public AsyncEventHelper(ITaskFactoryHelper taskFactoryHelper, IExceptionLogger exceptionLogger)
        {
            this.taskFactoryHelper = taskFactoryHelper;
            this.exceptionLogger = exceptionLogger;
        }

        public void RaiseAsyncEvent(Func<bool> executeCondition, Action executeAction)
        {
            if (executeCondition())
            {
                taskFactoryHelper.StartNew(() =>
                {
                    // Exceptions thrown by executeAction are caught inside the started delegate
                    // and logged there, so they do not propagate out of the delegate passed to
                    // StartNew.
                    try
                    {
                        executeAction();
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex, true);
                    }
                });
            }
        }
    }
}
