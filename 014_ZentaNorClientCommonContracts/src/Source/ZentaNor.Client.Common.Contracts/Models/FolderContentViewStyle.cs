/*
 * Selects how folder content is displayed; DetailView is value 0 and the default.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum FolderContentViewStyle
    {
        DetailView,
        SmallView,
        LargeView,
    }
}
