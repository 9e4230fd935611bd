namespace DecoratorAddin
{
    /// <summary>
    /// Supported instantiation strategies for decorators
    /// Please note that these are optimisation strategies and the decorators will
    /// not be instantiated per method invocation. The instantiation is controlled
    /// by the PostSharp library - if more than one instantiation type is used for
    /// a particular method at compile time, the stricter one wins
    /// </summary>
    public enum InstantiationType
    {
        /// <summary>
        /// A new instance is instantiated per method invocation.
        /// This is default.
        /// </summary>
        PerMethod = 0,

        /// <summary>
        /// New instance for each object instance.
        /// </summary>
        PerObject = 1,

        /// <summary>
        /// Single instance used by all join points in the app domain
        /// </summary>
        PerClass = 2
    }
}
