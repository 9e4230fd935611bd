namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Provides supported Office versions
    /// </summary>
    public enum OfficeVersions
    {
        /// <summary>
        /// Values equal the Office major version numbers, for example Office2016 is 16.
        /// </summary>
        Office2010 = 14,
        Office2013 = 15,
        Office2016 = 16
    }
}
