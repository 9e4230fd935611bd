namespace DecoratorAddin.Decorators
{
    /// <summary>
    /// The returned object replaces the original result, so return returnValue itself to leave the
    /// result unchanged.
    /// </summary>
    public interface IUpdateReturnValueDecorator : IDecorator
    {
        /// <summary>
        /// Executed after method returns. Can be used to alter the return value.
        /// For Task return types, this should return Task of T
        /// </summary>
        /// <param name="callInfo">Method information. The instance is null for static methods</param>
        /// <param name="returnValue">Return value of the method invocation</param>
        /// <returns>The new return value of the method invocation</returns>
        object OnExit(CallInformation callInfo, object returnValue);
    }
}
