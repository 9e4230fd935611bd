namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// returnValue is typed object, so value-type results arrive boxed, and for Task of T it is the
    /// T rather than the Task.
    /// </summary>
    public interface IMethodExitWithReturnValueDecorator : IDecorator
    {
        /// <summary>
        /// If the method returns a Task result, OnExit will be called only when
        /// the result has been computed i.e. Task.HasResult() returns true
        /// </summary>
        /// <param name="callInfo">Invocation information about the method. If the method call was static the instance will be null</param>
        /// <param name="returnValue">The method return value. This will be the Tresult for a do-method call which returns Task of T</param>
        void OnExit(CallInformation callInfo, object returnValue);
    }
}
