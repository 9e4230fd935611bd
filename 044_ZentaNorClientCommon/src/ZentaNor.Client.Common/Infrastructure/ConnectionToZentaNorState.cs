/*
 * Enumeration of the client's connection states toward the server.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public enum ConnectionToZentaNorState
    {
        LoggedOut,
        Connected,
        Disconnected
    }
}
