/*
 * Three import-finished notification kinds, numbered 0 to 2.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum ImportFinishedNotificationType
    {
        ActivityCenterImportTabActivation,
        BaloonNotification,
        Push
    }
}
