using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Finds the cabinet a navigation item belongs to.
    /// </summary>
    public class CabinetHelper
    {
        /// <summary>Gets the id of the cabinet the item is in (or is), null when it is in none.</summary>
        public string GetParentCabinetId(ItemViewModel item)
        {
            return item?.GetParentCabinet()?.Id;
        }
    }
}
