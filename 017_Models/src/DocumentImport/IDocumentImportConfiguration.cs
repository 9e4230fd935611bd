/*
 * Read-only flags: whether import is enabled, and whether empty folders and closed attributes are
 * allowed.
 */
namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IDocumentImportConfiguration
    {
        bool IsEnabled { get; }

        bool AllowEmptyFolders { get; }
        
        bool AllowImportToClosedAttributes { get; }
    }
}
