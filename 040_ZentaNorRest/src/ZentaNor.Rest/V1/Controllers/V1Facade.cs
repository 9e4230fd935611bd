/*
 * Gathers the twelve V1 controller interfaces into one object. The constructor receives each
 * controller and stores it in a get-only property of the same interface type, so callers reach
 * every V1 endpoint group through a single IV1Facade.
 */
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V1;

namespace ZentaNor.Rest.V1
{
    public class V1Facade : IV1Facade
    {
        public V1Facade(
            ICabinet cabinet,
            ICustomAttributeValues customAttributeValues,
            IDocument document,
            IFilter filter,
            IFolder folder,
            IGroup group,
            IRepository repository,
            ISavedSearch savedSearch,
            ISearch search,
            ISync sync,
            IUser user,
            IWorkspace workspace)
        {
            // Arguments are stored as given, with no null checks, so a null controller only shows
            // up when its property is later used.
            Cabinet = cabinet;
            CustomAttributeValues = customAttributeValues;
            Document = document;
            Filter = filter;
            Folder = folder;
            Group = group;
            Repository = repository;
            SavedSearch = savedSearch;
            Search = search;
            Sync = sync;
            User = user;
            Workspace = workspace;
        }

        public ICabinet Cabinet { get; }
        public ICustomAttributeValues CustomAttributeValues { get; }
        public IDocument Document { get; }
        public IFilter Filter { get; }
        public IFolder Folder { get; }
        public IGroup Group { get; }
        public IRepository Repository { get; }
        public ISavedSearch SavedSearch { get; }
        public ISearch Search { get; }
        public ISync Sync { get; }
        public IUser User { get; }
        public IWorkspace Workspace { get; }
    }
}
