namespace ZentaNor.Client.Dal.Migrations
{
    /// <summary>
    /// A migration of the local LiteDB database. Named by DalModule's registrations; the first commit holds no migration and calls no member of it
    /// </summary>
    public interface IDataBaseMigration<TDataBase>
    {
    }
}
