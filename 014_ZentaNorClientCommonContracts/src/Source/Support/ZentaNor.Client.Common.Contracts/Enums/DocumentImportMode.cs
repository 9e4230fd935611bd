/*
 * Four import modes. The two Failover and AllImport names alias SingleSession (0) and
 * MultipleSessions (1).
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DocumentImportMode
    {
        SingleSession,
        MultipleSessions,
        Move,
        Simple,
        AllImportAttributesInOneSession = SingleSession,
        FailoverAllImportAttributesInOneSession = MultipleSessions
    }
}
