/*
 * Five applications numbered 0 to 4, with Outlook as 3 and Visio as 4.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum OfficeApplicationType
    {
        Word,
        Excel,
        PowerPoint,
        Outlook,
        Visio
    }
}
