namespace ZentaNor.Client.Dal.ConnectionManagement.Interfaces
{
    /// <summary>
    /// Registered by DalModule; no code of the client calls a member of it (the connectors open the database themselves)
    /// </summary>
    public interface IDbConnectionCreator
    {
    }
}
