using System;

namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// newResult is an out parameter, so an implementation must assign it even when it returns
    /// false.
    /// </summary>
    public interface IExceptionHandlerWithResultDecorator : IDecorator
    {
        /// <summary>
        /// Handle the original method invocation exception and perform some logic.
        /// Return a new result object via the newResult out param and return true
        /// if some logic was executed. If a new result value is returned, it will be
        /// sent to the exit decorators instead of the original exception triggered result.
        /// If no is needed to be processed, return false and the result of the original
        /// method invocation will be passed unchanged to the exit decorators
        /// </summary>
        bool OnException(CallInformation callInfo, Exception exception, object result, out object newResult);
    }
}
