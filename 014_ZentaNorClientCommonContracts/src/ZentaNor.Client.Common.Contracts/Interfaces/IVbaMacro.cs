namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Provides methods to run a pre-defined VBA macro
    /// </summary>
    public interface IVbaMacro
    {
        /// <summary>
        /// args is a params array, so a macro called with no arguments receives an empty array.
        /// </summary>
        bool RunMacro(string name, params object[] args);
    }
}
