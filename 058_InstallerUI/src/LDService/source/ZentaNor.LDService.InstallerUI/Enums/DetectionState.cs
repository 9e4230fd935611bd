/*
 * Lists four detection states; Unknown, listed first, is the default zero value.
 */
namespace ZentaNor.LDService.InstallerUI.Enums
{
    public enum DetectionState
    {
        Unknown,
        Absent,
        Present,
        Newer
    }
}
