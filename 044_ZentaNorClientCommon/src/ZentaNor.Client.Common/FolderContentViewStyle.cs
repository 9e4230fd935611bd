/*
 * Folder view styles with fixed values 0 to 2; DetailView is the default.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum FolderContentViewStyle
    {
        DetailView = 0,

        SmallView = 1,

        LargeView = 2
    }
}
