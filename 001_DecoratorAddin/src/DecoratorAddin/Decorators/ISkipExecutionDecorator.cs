namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// The generic overload is limited to reference types, so a value-type result cannot be handed
    /// back through it. The non-generic overload serves constructors and void methods, which take
    /// no result.
    /// </summary>
    public interface ISkipExecutionDecorator : IDecorator
    {
        /// <summary>
        /// Returns true if the method should skip executing the real method body.
        /// Please note constructors and void return methods don't accept a result value.
        /// They will skip the method body but still pass through the call chain. If the method
        /// returns a Task type, the Task's MoveNext method will be skipped. This means that
        /// if multiple ISkipExecutionDecorator decorators are implemented but only one
        /// returns true, the others will still be invoked due to the Task state machine 
        /// not being executed
        /// </summary>
        /// <returns>True if the method body should be skipped</returns>
        bool ShouldSkip(CallInformation callInfo);

        /// <summary>
        /// Result type can be a reference type or null
        /// </summary>
        bool ShouldSkip<T>(CallInformation callInfo, out T result) where T : class;
    }
}
