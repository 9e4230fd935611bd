/*
 * Explicit numbers 0 to 3; Visio is 3 here but 4 in OfficeApplicationType.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum MsOfficeApplication
    {
        Word = 0,
        Excel = 1,
        PowerPoint = 2,
        Visio = 3
    }
}
