/*
 * Seven decorator areas, numbered 0 to 6, with no aliases.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DecoratorArea
    {
        OfficeAddIn,
        EchoingService,
        Extensibility,
        NotificationArea,
        Background,
        Foundation,
        Session
    }
}
