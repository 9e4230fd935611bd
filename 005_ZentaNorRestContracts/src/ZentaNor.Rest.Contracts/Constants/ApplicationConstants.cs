namespace ZentaNor.Rest.Contracts.Constants
{
    /// <summary>
    /// Application-wide constants of the REST contracts; the client's ZentaNorAdapter imports them statically
    /// (the constants it reads today are its own).
    /// </summary>
    public static class ApplicationConstants
    {
    }
}
