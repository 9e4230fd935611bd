/*
 * Document error dialog answers; numbering starts at 1, so the default value 0 matches none.
 */
namespace ZentaNor.Client.Presentation.Infrastructure
{
    public enum DocumentErrorDialogResult
    {
        Ok = 1,
        Ignore = 2,
        Retry = 3
    }
}
