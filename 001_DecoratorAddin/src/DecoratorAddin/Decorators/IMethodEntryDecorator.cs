namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// Changes made here to MethodArguments happen before the method body runs.
    /// </summary>
    public interface IMethodEntryDecorator : IDecorator
    {
        /// <summary>
        /// Executed before the first MoveNext has been called with Task results
        /// </summary>
        /// <param name="callInfo">The invocation information. The instance is NULL if the method is static.
        /// Can be used to inspect the initial call and the method arguments can also be changed</param>
        void OnEntry(CallInformation callInfo);
    }
}
