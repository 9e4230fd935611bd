/*
 * Declares a database initializer class that implements IDbInitializer and has no members of its
 * own.
 */
namespace ZentaNor.Client.Dal
{
    public class DbInitializer : IDbInitializer
    {
    }
}
