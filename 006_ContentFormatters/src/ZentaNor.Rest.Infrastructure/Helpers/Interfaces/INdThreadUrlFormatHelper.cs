namespace ZentaNor.Rest.Infrastructure.Helpers.Interfaces
{
    /// <summary>
    /// Returns false, with a null prefix, when no host name is given.
    /// </summary>
    public interface INdThreadUrlFormatHelper
    {
        /// <summary>Finds the prefix of the ndThread host that belongs to <paramref name="hostName"/>.</summary>
        bool DetermineCurrentHostPrefix(string hostName, out string hostPrefix);
    }
}
