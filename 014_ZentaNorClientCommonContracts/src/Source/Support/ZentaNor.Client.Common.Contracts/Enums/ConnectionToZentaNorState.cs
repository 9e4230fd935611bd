/*
 * Connection states. LoggedOut is 0, so it is the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum ConnectionToZentaNorState
    {
        LoggedOut,
        Connected,
        Disconnected,
        ConnectionNotEstablished,
        NoInternet
    }
}
