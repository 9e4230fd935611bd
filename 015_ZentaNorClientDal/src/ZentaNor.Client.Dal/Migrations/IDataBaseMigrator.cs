namespace ZentaNor.Client.Dal.Migrations
{
    /// <summary>
    /// Registered by DalModule; no code of the client calls a member of it
    /// </summary>
    public interface IDataBaseMigrator<TUnitOfWork>
    {
    }
}
