/*
 * Migration that, on Up, marks every SyncItems row whose IsSynchronized is false as linked; Down
 * sets IsLinked to false on those rows.
 */
namespace ZentaNor.SyncClient.Common.Migrations
{
    using System.Data.Entity.Migrations;

    public sealed partial class SetIsLinkedToTrueForNotSynchronizedItems : DbMigration
    {
        /// <summary>
        /// The bool argument formats as 'True' or 'False' inside the quotes.
        /// </summary>
        private const string UPDATE_ISLINKED_VALUE_QUERY_FORMAT =
            "UPDATE [SyncItems] SET [IsLinked]='{0}' WHERE [IsSynchronized]='false'";

        public override void Up()
        {
            Sql(string.Format(UPDATE_ISLINKED_VALUE_QUERY_FORMAT, true));
        }
        
        public override void Down()
        {
            Sql(string.Format(UPDATE_ISLINKED_VALUE_QUERY_FORMAT, false));
        }
    }
}
