namespace ZentaNor.Client.Dal
{
    /// <summary>
    /// Registered by DalModule; no code of the client calls a member of it
    /// </summary>
    public interface IDbInitializer
    {
    }
}
