/*
 * Narrow or wide layouts for Activity Center content.
 */
namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public enum ContentPresentationType
    {
        Narrow,
        Wide
    }
}
