namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// Gets no return value; IMethodExitWithReturnValueDecorator covers that case.
    /// </summary>
    public interface IMethodExitDecorator : IDecorator
    {
        /// <summary>
        /// Executed after the original entry when no exception was thrown.
        /// For Task results, it will be executed exactly once on the last
        /// MoveNext execution after Task.IsCompleted() is true AND again if
        /// OnResume is called from the  background Task
        /// </summary>
        void OnExit(CallInformation callInfo);
    }
}
