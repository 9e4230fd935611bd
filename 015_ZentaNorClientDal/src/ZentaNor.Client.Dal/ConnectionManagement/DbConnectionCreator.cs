/*
 * Declares the type that implements IDbConnectionCreator; its body adds no members.
 */
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;

namespace ZentaNor.Client.Dal.ConnectionManagement
{
    public class DbConnectionCreator : IDbConnectionCreator
    {
    }
}
