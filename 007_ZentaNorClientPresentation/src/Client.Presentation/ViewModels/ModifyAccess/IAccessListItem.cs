/*
 * An access list entry with an id, internal name, header, entry kind and a flag for whether it can
 * expand.
 */
namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    public interface IAccessListItem
    {
        string Id { get; }
        string InternalName { get; }
        string AccessListItemHeader { get; }
        AccessListItemType AccessListItemType { get; }
        bool CanBeExpanded { get; }
    }
}
