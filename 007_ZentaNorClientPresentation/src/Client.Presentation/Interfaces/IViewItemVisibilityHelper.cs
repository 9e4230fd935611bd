/*
 * Decides from an untyped array of values whether a view item's checkbox is visible.
 */
namespace ZentaNor.Client.Presentation.Interfaces
{
    public interface IViewItemVisibilityHelper
    {
        bool IsCheckboxVisible(object[] values);
    }
}
