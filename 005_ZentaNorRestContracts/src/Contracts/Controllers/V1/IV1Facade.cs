/*
 * Gathers the V1 API areas behind one object, with one read-only property per area, so a caller
 * reaches every V1 operation from a single handle.
 */
namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    public interface IV1Facade
    {
        ICabinet Cabinet { get; }

        ICustomAttributeValues CustomAttributeValues { get; }

        IDocument Document { get; }

        IFilter Filter { get; }

        IFolder Folder { get; }

        IGroup Group { get; }

        IRepository Repository { get; }

        ISavedSearch SavedSearch { get; }

        ISearch Search { get; }

        ISync Sync { get; }

        IUser User { get; }

        IWorkspace Workspace { get; }
    }
}
