/*
 * Same five names and the same numbers 0 to 4 as OfficeApplicationType.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum OfficeApplications
    {
        Word,
        Excel,
        PowerPoint,
        Outlook,
        Visio
    }
}
