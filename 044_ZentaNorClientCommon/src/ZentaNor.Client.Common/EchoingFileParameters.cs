/*
 * Numbering starts at None = 1, so the default value 0 matches no member.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum EchoingFileState
    {
        None = 1,
        View,
        Editing,
        Update,
        Create,
        Downloading,
        Viewed
    }
}
