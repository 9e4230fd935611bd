/*
 * Exposes checkbox visibility as a plain method by handing the values array unchanged to one
 * converter instance created in the constructor.
 */
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.Helpers
{
    public class ViewItemVisibilityHelper : IViewItemVisibilityHelper
    {
        private TreeItemCheckBoxVisibilityConverter converter;

        public ViewItemVisibilityHelper()
        {
            converter = new TreeItemCheckBoxVisibilityConverter();
        }

        public bool IsCheckboxVisible(object[] values)
        {
            return converter.IsCheckboxVisible(values);
        }
    }
}
